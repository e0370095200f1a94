/*
 * Creates the cache store for a chosen cache type. MemoryCache is the only type and also the
 * default.
 */
using System;
using Elderix.Utilities.v45.Cache;

namespace Elderix.Utilities.Cache
{
    public static class CacheFactory
    {
        public enum ElderixCacheType
        {
            MemoryCache
        }

        public static IElderixCache Create(ElderixCacheType type = ElderixCacheType.MemoryCache)
        {
            switch (type)
            {
                case ElderixCacheType.MemoryCache:
                    // Each call puts a new GUID in the cache name, so no two created caches share
                    // a name.
                    return new Elderix.Utilities.v45.Cache.MemoryCacheWithRegions.MemoryCacheWithRegions("ElderixCache-" + Guid.NewGuid());
                default:
                    // This is reached only by a value cast to the enum from a number other than 0.
                    throw new ArgumentOutOfRangeException(nameof(type));
            }
        }
    }
}
