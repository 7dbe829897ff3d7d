/*
 * Holds a cached value so the service can store it and unwrap it on reads.
 */
using System;

namespace MyCacheServiceLib
{
    internal class CacheEntry
    {
        Object data;
        string hashValue;

        public Object Data { get { return data; } set { data = value; } }
        public string HashValue { get { return hashValue; } set { hashValue = value; } }
    }
}
