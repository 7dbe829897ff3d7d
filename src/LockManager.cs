/*
 * Implements named locks as marker items in the shared cache: a lock is held while an item exists
 * under the prefixed key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Caching;

namespace MyCacheServiceLib
{
    internal class LockManager
    {
        ICacheManager cacheManager = null;

        public LockManager(ICacheManager cacheManager)
        {
            this.cacheManager = cacheManager;
        }


        public void ReleaseLock(string Key)
        {
            Key = BuildKeyForLock(Key);

            if (cacheManager.Contains(Key))
            {
                cacheManager.Remove(Key);
            }
        }

        public bool SetLock(string Key)
        {
            Key = BuildKeyForLock(Key);

            // Locking the manager object makes the check and add atomic among SetLock callers;
            // ReleaseLock does not take this lock.
            lock (cacheManager)
            {
                if (cacheManager.Contains(Key))
                    return false;
                else
                {
                    // The marker is added without expirations, so it stays until ReleaseLock
                    // removes it or the cache drops it.
                    cacheManager.Add(Key, Key);
                    return true;
                }
            }
        }

        private string BuildKeyForLock(string Key)
        {
            // For example, "user1" becomes "Lock_user1", so a data item stored under that name
            // also counts as a held lock.
            Key = string.Format("Lock_{0}", Key);
            return Key;
        }
    }
}
