// Stand-in for Enterprise Library's Caching block, which no registry here serves:
// one in-memory cache with only the members that MyCacheServiceLib calls.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Practices.EnterpriseLibrary.Caching
{
    public enum CacheItemPriority
    {
        None,
        Low,
        Normal,
        High,
        NotRemovable
    }

    public interface ICacheItemRefreshAction
    {
    }

    public interface ICacheItemExpiration
    {
        bool HasExpired();
        void Notify();
    }

    public interface ICacheManager
    {
        void Add(string key, object value);
        void Add(string key, object value, CacheItemPriority scavengingPriority, ICacheItemRefreshAction refreshAction, params ICacheItemExpiration[] expirations);
        bool Contains(string key);
        object GetData(string key);
        void Remove(string key);
    }

    public static class CacheFactory
    {
        static readonly ICacheManager cacheManager = new CacheManager();

        /// <summary>
        /// This stub gives one shared in-memory instance, without reading configuration as the
        /// library's factory does.
        /// </summary>
        public static ICacheManager GetCacheManager()
        {
            return cacheManager;
        }
    }

    internal class CacheManager : ICacheManager
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        Dictionary<string, ICacheItemExpiration[]> expirations = new Dictionary<string, ICacheItemExpiration[]>();

        public void Add(string key, object value)
        {
            Add(key, value, CacheItemPriority.Normal, null);
        }

        /// <summary>
        /// This stub ignores the priority and refresh action, so nothing is scavenged and no
        /// refresh runs, unlike the library's cache manager.
        /// </summary>
        public void Add(string key, object value, CacheItemPriority scavengingPriority, ICacheItemRefreshAction refreshAction, params ICacheItemExpiration[] expirations)
        {
            lock (data)
            {
                data[key] = value;
                this.expirations[key] = expirations ?? new ICacheItemExpiration[0];
            }
        }

        public bool Contains(string key)
        {
            lock (data)
            {
                return IsLive(key);
            }
        }

        public object GetData(string key)
        {
            lock (data)
            {
                if (!IsLive(key))
                    return null;
                foreach (ICacheItemExpiration expiration in expirations[key])
                    expiration.Notify();
                return data[key];
            }
        }

        public void Remove(string key)
        {
            lock (data)
            {
                data.Remove(key);
                expirations.Remove(key);
            }
        }

        // drops the item when one of its expirations has expired
        bool IsLive(string key)
        {
            if (!data.ContainsKey(key))
                return false;
            if (!expirations[key].Any(expiration => expiration.HasExpired()))
                return true;
            Remove(key);
            return false;
        }
    }
}
