// Stand-in for Enterprise Library's Caching block, which no registry here serves:
// the expirations that CacheService sets on an item.
using System;
using System.IO;

namespace Microsoft.Practices.EnterpriseLibrary.Caching.Expirations
{
    public class AbsoluteTime : ICacheItemExpiration
    {
        DateTime absoluteTime;

        public AbsoluteTime(DateTime absoluteTime)
        {
            this.absoluteTime = absoluteTime.ToUniversalTime();
        }

        public bool HasExpired()
        {
            return DateTime.UtcNow >= absoluteTime;
        }

        public void Notify()
        {
        }
    }

    public class SlidingTime : ICacheItemExpiration
    {
        TimeSpan itemSlidingExpiration;
        DateTime lastUsed = DateTime.UtcNow;

        public SlidingTime(TimeSpan slidingExpiration)
        {
            itemSlidingExpiration = slidingExpiration;
        }

        public bool HasExpired()
        {
            return DateTime.UtcNow - lastUsed >= itemSlidingExpiration;
        }

        public void Notify()
        {
            lastUsed = DateTime.UtcNow;
        }
    }

    public class FileDependency : ICacheItemExpiration
    {
        string fileName;
        DateTime lastModified;

        public FileDependency(string fileName)
        {
            this.fileName = fileName;
            lastModified = File.GetLastWriteTimeUtc(fileName);
        }

        public bool HasExpired()
        {
            return !File.Exists(fileName) || File.GetLastWriteTimeUtc(fileName) != lastModified;
        }

        public void Notify()
        {
        }
    }
}
