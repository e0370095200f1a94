/*
 * Exposes one process-wide CacheController, built by a thread-safe Lazy on the first read of
 * Instance with a 15-second default timeout. The private constructor prevents instances, and
 * ClearCaches calls Clear with "Credentials" only.
 */
using System;
using Elderix.Utilities.Cache;

namespace ServerComponent.Worker.DiApi.Control.CacheControllers
{
    public sealed class DiCacheController
    {
        private static readonly Lazy<CacheController> Lazy = new Lazy<CacheController>
        (
            () =>
            {
                var controller = new CacheController(CacheFactory.Create(), DefaultCacheTimeoutInSeconds);
                return controller;
            }
        );

        private DiCacheController()
        {
        }

        public static CacheController Instance { get { return Lazy.Value; } }

        private const int DefaultCacheTimeoutInSeconds = 15;

        public static void ClearCaches()
        {
            Instance.Clear("Credentials");
        }
    }
}
