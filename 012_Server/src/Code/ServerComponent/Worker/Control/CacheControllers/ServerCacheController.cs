/*
 * Holds one process-wide cache, created on first use of Instance as an in-memory cache with a
 * 15-second default timeout, and can clear four named regions of it.
 */
using System;
using Elderix.Utilities;
using Elderix.Utilities.Cache;
using Common.Interfaces.Model;

namespace ServerComponent.Worker.Control.CacheControllers
{
    public sealed class ServerCacheController
    {
        private const int DefaultCacheTimeoutInSeconds = 15;

        public static global::Elderix.Utilities.Cache.CacheController Instance => Lazy.Value;

        private ServerCacheController()
        {
        }

        /// <summary>
        /// Lazy&lt;T&gt; defaults to thread-safe creation, so concurrent first calls to Instance
        /// still build a single cache.
        /// </summary>
        private static readonly Lazy<global::Elderix.Utilities.Cache.CacheController> Lazy =
            new Lazy<global::Elderix.Utilities.Cache.CacheController>(
                () => new global::Elderix.Utilities.Cache.CacheController(CacheFactory.Create(CacheFactory.ElderixCacheType.MemoryCache),
                    DefaultCacheTimeoutInSeconds));

        /// <summary>
        /// Regions are cleared by the enum value's name, so entries stored under any other region
        /// name are kept.
        /// </summary>
        public static void ClearCaches()
        {
            Instance.Clear(CacheRegion.PopupWindowsDatasource.ToString());
            Instance.Clear(CacheRegion.Udf.ToString());
            Instance.Clear(CacheRegion.ValidValues.ToString());
            Instance.Clear(CacheRegion.ActivityTypes.ToString());
        }
    }
}
