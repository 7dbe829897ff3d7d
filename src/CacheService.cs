/*
 * Exposes per-session service operations that forward to a cache manager obtained from the cache
 * factory when each service instance is created. Writes wrap values in CacheEntry objects and Get
 * unwraps them, so items stored without that wrapper read back as null. Insert turns its arguments
 * into a priority and optional expirations. The lock operations delegate to LockManager, which
 * keeps lock markers in the same cache under prefixed keys.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using Microsoft.Practices.EnterpriseLibrary.Caching.Expirations;

namespace MyCacheServiceLib
{    
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class CacheService : ICacheService
    {
        /// <summary>
        /// Set when each service instance is constructed; under PerSession mode an instance lasts
        /// for one client session.
        /// </summary>
        ICacheManager cacheManager = CacheFactory.GetCacheManager();

        #region Service Operation Contracts

        public void Insert(string Key, object Value, string DependencyFilePath, string Priority, DateTime AbsoluteExpiration, TimeSpan SlidingExpiration)
        {
            // Enum.Parse is case-sensitive here, so "High" parses, while an unknown name throws
            // ArgumentException and null throws ArgumentNullException before anything is cached.
            CacheItemPriority priority = (CacheItemPriority)Enum.Parse(typeof(CacheItemPriority), Priority);

            AbsoluteTime absoluteTime = null;
            // DateTime.MaxValue is the caller's sentinel for no absolute expiration.
            if (AbsoluteExpiration != DateTime.MaxValue)
            {
                absoluteTime = new AbsoluteTime(AbsoluteExpiration);
            }

            SlidingTime slidingTime = null;
            // A zero or negative span adds no sliding expiration; 500 ms gives TotalSeconds 0.5,
            // so it still applies.
            if (SlidingExpiration.TotalSeconds > 0)
            {
                slidingTime = new SlidingTime(SlidingExpiration);
            }

            FileDependency dependency = null;
            // File.Exists returns false for null, empty or missing paths, so a bad path just means
            // no file dependency.
            if (File.Exists(DependencyFilePath))
            {
                dependency = new FileDependency(DependencyFilePath);
            }

            //setup dependency
            List<ICacheItemExpiration> itemExpiration = null;
            // The list is created only when something is added, so with no expirations null is
            // passed to the cache.
            if (absoluteTime != null)
            {
                if (itemExpiration == null) itemExpiration = new List<ICacheItemExpiration>();
                itemExpiration.Add(absoluteTime);
            }
            if (slidingTime != null)
            {
                if (itemExpiration == null) itemExpiration = new List<ICacheItemExpiration>();
                itemExpiration.Add(slidingTime);
            }
            if (dependency != null)
            {
                if (itemExpiration == null) itemExpiration = new List<ICacheItemExpiration>();
                itemExpiration.Add(dependency);
            }

            CacheEntry cacheEntry = new CacheEntry();
            cacheEntry.Data = Value;

            // The refresh action is null; the library's Add replaces any existing item under the
            // same key.
            cacheManager.Add(Key,
                                    cacheEntry,
                                    priority,
                                    null,
                                    itemExpiration == null ? null : itemExpiration.ToArray());
        }

        public void Add(string Key, object Value)
        {
            CacheEntry cacheEntry = new CacheEntry();
            cacheEntry.Data = Value;

            // Uses the library's default priority and adds no expirations.
            cacheManager.Add(Key, cacheEntry);            
        }

        public void Remove(string Key)
        {
            // Missing keys are skipped, so removing an absent key does nothing.
            if (cacheManager.Contains(Key))
            {
                cacheManager.Remove(Key);
            }
        }

        public object Get(string Key)
        {
            // The as-cast gives null both for missing keys and for items that are not CacheEntry,
            // such as lock markers.
            CacheEntry cacheEntry = cacheManager.GetData(Key) as CacheEntry;
            if (cacheEntry == null)
                return null;
            else
                return cacheEntry.Data;
        }
                
        public bool Exists(string Key)
        {
            return cacheManager.Contains(Key);
        }

        public void ReleaseLock(string Key)
        {
            // LockManager keeps no state beyond the cache reference, so a new one per call sees
            // the same lock markers.
            LockManager lockManager = new LockManager(cacheManager);
            lockManager.ReleaseLock(Key);
        }

        public bool SetLock(string Key)
        {
            // Returns false when the lock marker already exists.
            LockManager lockManager = new LockManager(cacheManager);
            return lockManager.SetLock(Key);
        }
        #endregion
    }
}
