/*
 * Declares a typed, region-aware cache front end over an IElderixCache, exposed through
 * ObjectCache. Its Add, GetOrAdd and GetOrAddAsync methods each come in four forms: with no expiry
 * argument, with an absolute time, with a sliding span, or with a full CacheItemPolicy. The form
 * without an expiry argument sits beside the settable DefaultCacheDuration. Every operation that
 * takes an optional region name defaults it to null, and the same key may appear under different
 * regions. Synchronous and asynchronous getters share the same key and region arguments, so either
 * can read what the other path added.
 */
using System;
using System.Threading.Tasks;
using System.Runtime.Caching;

namespace Elderix.Utilities.v45.Cache {
    public interface ICacheController {
        IElderixCache ObjectCache { get; }
        int DefaultCacheDuration { get; set; }

        void Add<T>(string key, T item, string cacheRegion = null);
        void Add<T>(string key, T item, DateTimeOffset absoluteExpiration, string cacheRegion = null);
        void Add<T>(string key, T item, TimeSpan slidingExpiration, string cacheRegion = null);
        void Add<T>(string key, T item, CacheItemPolicy policy, string cacheRegion = null);
        T Get<T>(string key, string cacheRegion = null);
        /// <summary>
        /// Takes a factory instead of a value, so the item only has to be built when the key is not
        /// already present.
        /// </summary>
        T GetOrAdd<T>(string key, Func<T> addItemFactory, string cacheRegion = null);
        T GetOrAdd<T>(string key, Func<T> addItemFactory, DateTimeOffset absoluteExpiration, string cacheRegion = null);
        T GetOrAdd<T>(string key, Func<T> addItemFactory, TimeSpan slidingExpiration, string cacheRegion = null);
        T GetOrAdd<T>(string key, Func<T> addItemFactory, CacheItemPolicy policy, string cacheRegion = null);
        void Remove(string key, string cacheRegion = null);
        /// <summary>
        /// The region name defaults to null, as it does for GetCount.
        /// </summary>
        void Clear(string regionName = null);
        /// <summary>
        /// The factory returns a Task, so the value it produces is awaited before the result is
        /// returned.
        /// </summary>
        Task<T> GetOrAddAsync<T>(string key, Func<Task<T>> addItemFactory, string cacheRegion = null);
        Task<T> GetOrAddAsync<T>(string key, Func<Task<T>> addItemFactory, DateTimeOffset absoluteExpiration, string cacheRegion = null);
        Task<T> GetOrAddAsync<T>(string key, Func<Task<T>> addItemFactory, TimeSpan slidingExpiration, string cacheRegion = null);
        Task<T> GetOrAddAsync<T>(string key, Func<Task<T>> addItemFactory, CacheItemPolicy policy, string cacheRegion = null);
        Task<T> GetAsync<T>(string key, string cacheRegion = null);
        bool Contains(string key, string cacheRegion = null);
        long GetCount(string regionName = null);
    }
}
