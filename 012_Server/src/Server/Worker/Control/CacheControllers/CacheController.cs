/*
 * Keeps four independent in-memory response caches keyed by a keyword string. Each entry stays
 * valid for 15 seconds from its own TimeStamp. Every cache has the same two operations: a getter
 * that returns the stored object, or null when the entry is missing or stale, and an adder that
 * first purges stale entries and any entry under the same key, then inserts. Each dictionary also
 * serves as the lock object for its own operations. ClearCaches drops everything at once by
 * swapping in empty dictionaries.
 */
using System;
using System.Collections.Generic;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control.CacheControllers
{
    internal static class CacheController
    {
        /// <summary>
        /// Each value wraps the cached object in Cache together with the TimeStamp that the
        /// freshness checks in this class compare against DateTime.Now.
        /// </summary>
        private static Dictionary<string, CacheResult<object>> _openObjectCache = new Dictionary<string, CacheResult<object>>(); 
        
        private static Dictionary<string, CacheResult<object>> _timelineResponseCache = new Dictionary<string, CacheResult<object>>();
        
        private static Dictionary<string, CacheResult<object>> _allTrackedCache = new Dictionary<string, CacheResult<object>>();
        
        private static Dictionary<string, CacheResult<object>> _performanceDataResponseCache = new Dictionary<string, CacheResult<object>>();

        /// <summary>
        /// All four caches share this lifetime. Reads accept an entry up to and including 15
        /// seconds old, while purges drop it at 15 seconds or more. So an entry stamped 10:00:00 is
        /// still returned at 10:00:15, but any add made at that same instant removes it.
        /// </summary>
        private const int CachingDurationInSeconds = 15;

        /// <summary>
        /// Returns the cached object for keyword, or null when there is no entry or the entry is
        /// older than the lifetime. A null keyword makes TryGetValue throw ArgumentNullException.
        /// Stale entries are not removed here, only by the next add to the same cache.
        /// </summary>
        public static object GetOpenObjects(string keyword)
        {
            var utcNow = DateTime.Now;
            CacheResult<object> openObjectsResponse;

            // The lock covers only the lookup and the freshness check; the null return happens
            // after the lock is released.
            lock (_openObjectCache)
            if (_openObjectCache.TryGetValue(keyword, out openObjectsResponse) && utcNow.Subtract(openObjectsResponse.TimeStamp) <= TimeSpan.FromSeconds(CachingDurationInSeconds))
            {
                return openObjectsResponse.Cache;
            }

            return null;
        }

        /// <summary>
        /// Stores result under keyword with the TimeStamp the caller set on it, so freshness is
        /// measured from that stamp and not from the moment of insertion.
        /// </summary>
        public static void AddOpenObjectsToCache(string keyword, CacheResult<object> result)
        {
            lock (_openObjectCache)
            {
                // Removing any existing entry under keyword first is what keeps Dictionary.Add
                // from throwing ArgumentException when the same key is stored again.
                RemoveOldEntriesFromOpenObjectCache(DateTime.Now, keyword);
                _openObjectCache.Add(keyword,result);
            }
        }

        /// <summary>
        /// Collects the keys first and deletes them afterwards, because removing from a Dictionary
        /// while enumerating it invalidates the enumerator. It is called only from inside the add
        /// method's lock.
        /// </summary>
        private static void RemoveOldEntriesFromOpenObjectCache(DateTime dateTime, string keyword)
        {
            var keysToRemove = new List<string>();
            foreach (var cache in _openObjectCache)
            {
                if (dateTime.Subtract(cache.Value.TimeStamp) >= TimeSpan.FromSeconds(CachingDurationInSeconds) || cache.Key.Equals(keyword))
                {
                    keysToRemove.Add(cache.Key);
                }
            }

            foreach (var keyToRemove in keysToRemove)
            {
                _openObjectCache.Remove(keyToRemove);
            }
        }

        /// <summary>
        /// Applies the same lookup and freshness rule as GetOpenObjects to the timeline cache.
        /// </summary>
        public static object GetTimelineResponses(string keyword)
        {

            var utcNow = DateTime.Now;
            CacheResult<object> timelineResponse;

            lock (_timelineResponseCache)
            if (_timelineResponseCache.TryGetValue(keyword, out timelineResponse) && utcNow.Subtract(timelineResponse.TimeStamp) <= TimeSpan.FromSeconds(CachingDurationInSeconds))
            {
                return timelineResponse.Cache;
            }

            return null;
        }

        /// <summary>
        /// Performs the same purge-then-insert as AddOpenObjectsToCache, on the timeline cache.
        /// </summary>
        public static void AddTimeLineResponseToCache(string keyword, CacheResult<object> result)
        {
            lock (_timelineResponseCache)
            {
                RemoveOldEntriesFromTimelineResponseCache(DateTime.Now, keyword);
                _timelineResponseCache.Add(keyword, result);
            }
        }

        private static void RemoveOldEntriesFromTimelineResponseCache(DateTime dateTime, string keyword)
        {
            var keysToRemove = new List<string>();
            foreach (var cache in _timelineResponseCache)
            {
                if (dateTime.Subtract(cache.Value.TimeStamp) >= TimeSpan.FromSeconds(CachingDurationInSeconds) || cache.Key.Equals(keyword))
                {
                    keysToRemove.Add(cache.Key);
                }
            }

            foreach (var keyToRemove in keysToRemove)
            {
                _timelineResponseCache.Remove(keyToRemove);
            }
        }

        /// <summary>
        /// Applies the same lookup and freshness rule to _allTrackedCache.
        /// </summary>
        public static object GetAllTrackedResponses(string keyword)
        {
            var utcNow = DateTime.Now;
            CacheResult<object> timelineResponse;

            lock (_allTrackedCache)
            if (_allTrackedCache.TryGetValue(keyword, out timelineResponse) && utcNow.Subtract(timelineResponse.TimeStamp) <= TimeSpan.FromSeconds(CachingDurationInSeconds))
            {
                return timelineResponse.Cache;
            }

            return null;
        }

        /// <summary>
        /// Performs the same purge-then-insert on _allTrackedCache; re-adding a keyword replaces
        /// its entry.
        /// </summary>
        public static void AddAllTrackedResponseToCache(string keyword, CacheResult<object> result)
        {
            lock (_allTrackedCache)
            {
                RemoveOldEntriesFromAllTrackedResponseCache(DateTime.Now, keyword);
                _allTrackedCache.Add(keyword, result);
            }
        }

        private static void RemoveOldEntriesFromAllTrackedResponseCache(DateTime dateTime, string keyword)
        {
            var keysToRemove = new List<string>();
            foreach (var cache in _allTrackedCache)
            {
                if (dateTime.Subtract(cache.Value.TimeStamp) >= TimeSpan.FromSeconds(CachingDurationInSeconds) || cache.Key.Equals(keyword))
                {
                    keysToRemove.Add(cache.Key);
                }
            }

            foreach (var keyToRemove in keysToRemove)
            {
                _allTrackedCache.Remove(keyToRemove);
            }
        }

        /// <summary>
        /// Applies the same lookup and freshness rule to the performance data cache.
        /// </summary>
        public static object GetPerformanceData(string keyword)
        {

            var utcNow = DateTime.Now;
            CacheResult<object> performanceDataResponse;

            lock (_performanceDataResponseCache)
            if (_performanceDataResponseCache.TryGetValue(keyword, out performanceDataResponse) && utcNow.Subtract(performanceDataResponse.TimeStamp) <= TimeSpan.FromSeconds(CachingDurationInSeconds))
            {
                return performanceDataResponse.Cache;
            }

            return null;
        }

        /// <summary>
        /// Performs the same purge-then-insert on the performance data cache.
        /// </summary>
        public static void AddPerformanceDataResponseToCache(string keyword, CacheResult<object> result)
        {
            lock (_performanceDataResponseCache)
            {
                RemoveOldEntriesFromPerformanceDataResponseCache(DateTime.Now, keyword);
                _performanceDataResponseCache.Add(keyword, result);
            }
        }

        private static void RemoveOldEntriesFromPerformanceDataResponseCache(DateTime dateTime, string keyword)
        {
            var keysToRemove = new List<string>();
            foreach (var cache in _performanceDataResponseCache)
            {
                if (dateTime.Subtract(cache.Value.TimeStamp) >= TimeSpan.FromSeconds(CachingDurationInSeconds) || cache.Key.Equals(keyword))
                {
                    keysToRemove.Add(cache.Key);
                }
            }

            foreach (var keyToRemove in keysToRemove)
            {
                _performanceDataResponseCache.Remove(keyToRemove);
            }
        }

        /// <summary>
        /// Empties all four caches by assigning fresh dictionaries. Entries held by the old ones
        /// are dropped, and every get returns null until new adds arrive.
        /// </summary>
        public static void ClearCaches()
        {
            _openObjectCache = new Dictionary<string, CacheResult<object>>();
            _timelineResponseCache = new Dictionary<string, CacheResult<object>>();
            _allTrackedCache = new Dictionary<string, CacheResult<object>>();
            _performanceDataResponseCache = new Dictionary<string, CacheResult<object>>();
        }
    }
}
