/*
 * Declares a named object cache whose operations each accept an optional region name, beside
 * settable DefaultRegion and DefaultPolicy values. Besides add, get, set and remove, it exposes
 * sizing (CurrentCacheSize, GetCacheSize, GetCount), bulk operations (ClearCache, Flush, Trim),
 * key listing and per-entry policy lookup. Its members mirror those of
 * System.Runtime.Caching.ObjectCache, using the same CacheItem, CacheItemPolicy and
 * CacheEntryChangeMonitor types, so entries and policies can move between the two APIs.
 * Enumeration yields key/value pairs, either across the cache or for one region.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Caching;

namespace Elderix.Utilities.v45.Cache {
    /// <summary>
    /// Inheriting IEnumerable of key/value pairs lets callers iterate the cache with foreach or
    /// LINQ without naming a region.
    /// </summary>
    public interface IElderixCache : IEnumerable<KeyValuePair<string, object>> {
        long CurrentCacheSize { get; }
        DefaultCacheCapabilities DefaultCacheCapabilities { get; }
        string Name { get; }
        string DefaultRegion { get; set; }
        CacheItemPolicy DefaultPolicy { get; set; }
        bool Add(CacheItem item, CacheItemPolicy policy);
        bool Add(string key, object value, DateTimeOffset absoluteExpiration, string regionName = null);
        bool Add(string key, object value, CacheItemPolicy policy, string regionName = null);
        /// <summary>
        /// Returns a CacheItem, while the key-based overloads below return the stored object.
        /// </summary>
        CacheItem AddOrGetExisting(CacheItem value, CacheItemPolicy policy);
        object AddOrGetExisting(string key, object value, DateTimeOffset absoluteExpiration, string regionName = null);
        object AddOrGetExisting(string key, object value, CacheItemPolicy policy, string regionName = null);
        bool Contains(string key, string regionName = null);
        CacheEntryChangeMonitor CreateCacheEntryChangeMonitor(IEnumerable<string> keys, string regionName = null);
        object Get(string key, string regionName = null);
        CacheItem GetCacheItem(string key, string regionName = null);
        long GetCount(string regionName = null);
        /// <summary>
        /// With params, keys can be listed inline after the region name, which must come first
        /// here.
        /// </summary>
        IDictionary<string, object> GetValues(string regionName, params string[] keys);
        IDictionary<string, object> GetValues(IEnumerable<string> keys, string regionName = null);
        object Remove(string key, string regionName = null);
        void Set(CacheItem item, CacheItemPolicy policy);
        void Set(string key, object value, CacheItemPolicy policy, string regionName = null);
        void Set(string key, object value, DateTimeOffset absoluteExpiration, string regionName = null);
        long GetCacheSize(string regionName = null);
        object this[string key] { get; set; }
        void ClearCache(string regionName = null);
        /// <summary>
        /// Returns a CacheItemPolicy for a single entry, given its key and optional region.
        /// </summary>
        CacheItemPolicy GetPolicy(string key, string regionName = null);
        void Flush(string regionName = null);
        /// <summary>
        /// Takes a region name and returns the same pair type as the inherited parameterless
        /// GetEnumerator.
        /// </summary>
        IEnumerator<KeyValuePair<string, object>> GetEnumerator(string regionName);
        string[] GetKeys(string regionName = null);
        /// <summary>
        /// Takes an int percentage and returns a long.
        /// </summary>
        long Trim(int percent);
    }
}
