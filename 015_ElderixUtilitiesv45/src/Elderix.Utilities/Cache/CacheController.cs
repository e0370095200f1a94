/*
 * Wraps an IElderixCache with typed, region-aware operations to add, get, get-or-add, remove and
 * count entries. Every add overload ends in the one that takes a CacheItemPolicy and calls Set,
 * which skips null items. Overloads without an expiry use an absolute expiry DefaultCacheDuration
 * seconds from now. GetOrAdd and GetOrAddAsync return a cached value of the requested type, or
 * else run the factory and cache its result. Only the synchronous GetOrAdd uses the instance's
 * lock.
 */
using System;
using System.Runtime.Caching;
using System.Threading.Tasks;
using Elderix.Utilities.v45.Cache;

namespace Elderix.Utilities.Cache
{
    /// <summary>
    /// Typed access to an Elderix cache; items expire after DefaultCacheDuration seconds unless told otherwise.
    /// </summary>
    public class CacheController : ICacheController
    {
        /// <summary>
        /// This lock belongs to this controller only. Other controllers over the same cache, and
        /// calls outside GetOrAdd, do not take it.
        /// </summary>
        private readonly object _lock = new object();

        public CacheController(IElderixCache objectCache, int defaultCacheDurationInSeconds)
        {
            ObjectCache = objectCache;
            DefaultCacheDuration = defaultCacheDurationInSeconds;
        }

        public IElderixCache ObjectCache { get; }
        /// <summary>
        /// The expiry is computed when an item is added, so a change affects only later adds. For
        /// example, 300 gives new items an absolute expiry five minutes after they are added.
        /// </summary>
        public int DefaultCacheDuration { get; set; }

        public void Add<T>(string key, T item, string cacheRegion = null)
        {
            Add(key, item, DateTimeOffset.Now.AddSeconds(DefaultCacheDuration), cacheRegion);
        }

        public void Add<T>(string key, T item, DateTimeOffset absoluteExpiration, string cacheRegion = null)
        {
            Add(key, item, new CacheItemPolicy { AbsoluteExpiration = absoluteExpiration }, cacheRegion);
        }

        public void Add<T>(string key, T item, TimeSpan slidingExpiration, string cacheRegion = null)
        {
            Add(key, item, new CacheItemPolicy { SlidingExpiration = slidingExpiration }, cacheRegion);
        }

        public void Add<T>(string key, T item, CacheItemPolicy policy, string cacheRegion = null)
        {
            // A null item is never stored, so any entry already under the key stays as it was.
            if (item == null)
            {
                return;
            }
            ObjectCache.Set(key, item, policy, cacheRegion);
        }

        public T Get<T>(string key, string cacheRegion = null)
        {
            var value = ObjectCache.Get(key, cacheRegion);
            // A missing entry, or an entry of another type, gives default(T). For example,
            // Get<int> on a stored string returns 0.
            return value is T typed ? typed : default(T);
        }

        public T GetOrAdd<T>(string key, Func<T> addItemFactory, string cacheRegion = null)
        {
            return GetOrAdd(key, addItemFactory, DateTimeOffset.Now.AddSeconds(DefaultCacheDuration), cacheRegion);
        }

        public T GetOrAdd<T>(string key, Func<T> addItemFactory, DateTimeOffset absoluteExpiration, string cacheRegion = null)
        {
            return GetOrAdd(key, addItemFactory, new CacheItemPolicy { AbsoluteExpiration = absoluteExpiration }, cacheRegion);
        }

        public T GetOrAdd<T>(string key, Func<T> addItemFactory, TimeSpan slidingExpiration, string cacheRegion = null)
        {
            return GetOrAdd(key, addItemFactory, new CacheItemPolicy { SlidingExpiration = slidingExpiration }, cacheRegion);
        }

        public T GetOrAdd<T>(string key, Func<T> addItemFactory, CacheItemPolicy policy, string cacheRegion = null)
        {
            // The read and the write are locked separately, and the factory runs between them
            // outside the lock. Two callers that both miss may therefore each run the factory. The
            // later Set replaces the earlier item, and each caller returns its own item.
            lock (_lock)
            {
                // A cached value of another type counts as a miss, so the factory runs and its
                // result overwrites that entry.
                if (ObjectCache.Get(key, cacheRegion) is T cached)
                {
                    return cached;
                }
            }
            var item = addItemFactory();
            lock (_lock)
            {
                Add(key, item, policy, cacheRegion);
            }
            // A null result is returned but not cached, so the next call runs the factory again.
            return item;
        }

        public void Remove(string key, string cacheRegion = null)
        {
            // Remove and Clear pass the region straight through. Whether a null region means the
            // default region or all regions is up to the cache.
            ObjectCache.Remove(key, cacheRegion);
        }

        public void Clear(string regionName = null)
        {
            ObjectCache.ClearCache(regionName);
        }

        public Task<T> GetOrAddAsync<T>(string key, Func<Task<T>> addItemFactory, string cacheRegion = null)
        {
            return GetOrAddAsync(key, addItemFactory, DateTimeOffset.Now.AddSeconds(DefaultCacheDuration), cacheRegion);
        }

        public Task<T> GetOrAddAsync<T>(string key, Func<Task<T>> addItemFactory, DateTimeOffset absoluteExpiration, string cacheRegion = null)
        {
            return GetOrAddAsync(key, addItemFactory, new CacheItemPolicy { AbsoluteExpiration = absoluteExpiration }, cacheRegion);
        }

        public Task<T> GetOrAddAsync<T>(string key, Func<Task<T>> addItemFactory, TimeSpan slidingExpiration, string cacheRegion = null)
        {
            return GetOrAddAsync(key, addItemFactory, new CacheItemPolicy { SlidingExpiration = slidingExpiration }, cacheRegion);
        }

        public async Task<T> GetOrAddAsync<T>(string key, Func<Task<T>> addItemFactory, CacheItemPolicy policy, string cacheRegion = null)
        {
            // No lock is taken here. The check and the later Add are independent, and the awaited
            // factory runs with nothing held.
            if (ObjectCache.Get(key, cacheRegion) is T cached)
            {
                return cached;
            }
            // ConfigureAwait(false) continues without the captured context, so the Add that
            // follows may run on a thread-pool thread.
            var item = await addItemFactory().ConfigureAwait(false);
            Add(key, item, policy, cacheRegion);
            return item;
        }

        public Task<T> GetAsync<T>(string key, string cacheRegion = null)
        {
            // Get runs synchronously, and its result is wrapped in an already completed task.
            return Task.FromResult(Get<T>(key, cacheRegion));
        }

        public bool Contains(string key, string cacheRegion = null)
        {
            return ObjectCache.Contains(key, cacheRegion);
        }

        public long GetCount(string regionName = null)
        {
            return ObjectCache.GetCount(regionName);
        }
    }
}
