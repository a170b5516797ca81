/*
 * Process-wide thread-safe cache of strings, each stored with an absolute UTC expiry; Set stores
 * or overwrites, and reads return the value only while that expiry is still ahead.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Welnonex.Caching
{
    /// <summary>
    /// 进程内缓存，按秒过期
    /// </summary>
    public static class Cache
    {
        private static readonly ConcurrentDictionary<string, KeyValuePair<string, DateTime>> items = new ConcurrentDictionary<string, KeyValuePair<string, DateTime>>();

        /// <summary>
        /// 未命中返回空串
        /// </summary>
        public static string Get(string key)
        {
            return GetAllowNull(key) ?? "";
        }

        /// <summary>
        /// 未命中（或已过期）返回null，缓存的空串原样返回
        /// </summary>
        public static string GetAllowNull(string key)
        {
            KeyValuePair<string, DateTime> item;
            if (items.TryGetValue(key, out item))
            {
                // Strict comparison: a value set at 10:00:00 for 60 seconds already misses at
                // exactly 10:01:00, and zero or negative seconds store an entry that is expired at
                // once.
                if (item.Value > DateTime.UtcNow)
                {
                    return item.Key;
                }
                items.TryRemove(key, out item);
            }
            return null;
        }

        public static void Set(string key, string value, long expireSeconds)
        {
            items[key] = new KeyValuePair<string, DateTime>(value, DateTime.UtcNow.AddSeconds(expireSeconds));
        }
    }
}
