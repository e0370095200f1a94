/*
 * Keeps four independent in-memory caches of query results, one each for open objects, timeline
 * responses, all-tracked responses and performance data, each keyed by a caller-built string such
 * as those from KeyWordController. Callers first try a Get method, which returns the cached object
 * only while it is young enough and null otherwise; after computing a fresh result they hand it to
 * the matching Add method. Expired entries are removed only when an Add runs, never by a Get, and
 * ClearCaches empties all four at once.
 */
using System;
using System.Collections.Generic;

namespace B1Outlook.Server.Control.CacheControllers
{
    static class CacheController
    {
        // Only cache for 15 seconds as data can change quickly in CRM
        private const int CachingDurationInSeconds = 15;

        #region OpenObject
        /// <summary>
        /// Maps a keyword to its result and stamp; the dictionary instance is also the object that
        /// Get and Add lock on.
        /// </summary>
        private static Dictionary<string, Model.CacheResult<Object>> _openObjectCache =
            new Dictionary<string, Model.CacheResult<Object>>();

        /// <summary>
        /// Returns the cached object for the keyword if one exists and is within the 15-second
        /// window, else null; a cached null value and a miss look the same to the caller.
        /// </summary>
        public static Object GetOpenObjects(string keyword)
        {
            DateTime currentTime = DateTime.Now;

            Model.CacheResult<Object> response;
            bool found;
            // Only the lookup is locked; the age check uses the entry already copied into
            // response.
            lock (_openObjectCache)
            {
                found = _openObjectCache.TryGetValue(keyword, out response);
            }
            // Example: an entry stamped 10:00:00 is returned at 10:00:14 and at exactly 10:00:15,
            // but yields null at 10:00:16.
            if (found
                && currentTime.Subtract(response.TimeStamp) <= TimeSpan.FromSeconds(CachingDurationInSeconds))
            {
                return response.Cache;
            }

            return null;
        }

        /// <summary>
        /// Stores a fresh result under the keyword, replacing any earlier one, and sweeps out stale
        /// entries in the same locked step.
        /// </summary>
        public static void AddOpenObjectsToCache(string keyword, Model.CacheResult<Object> result)
        {
            lock (_openObjectCache)
            {
                // Dropping the same keyword first matters because Dictionary.Add throws on a
                // duplicate key.
                RemoveOldEntriesFromOpenObjectCache(DateTime.Now, keyword);
                _openObjectCache.Add(keyword, result);
            }
        }

        /// <summary>
        /// Deletes every entry at least 15 seconds older than dateTime, plus the entry for keyword
        /// whatever its age; the caller must hold the lock.
        /// </summary>
        private static void RemoveOldEntriesFromOpenObjectCache(DateTime dateTime, string keyword)
        {
            List<string> delete = new List<string>();
            // Keys are collected first and removed afterwards, since removing from a Dictionary
            // while enumerating it makes the enumerator throw.
            foreach (KeyValuePair<string, Model.CacheResult<Object>> entry in _openObjectCache)
            {
                // Uses >=, so an entry exactly 15 seconds old is removed here even though the Get
                // check with <= would still return it.
                if (dateTime.Subtract(entry.Value.TimeStamp) >= TimeSpan.FromSeconds(CachingDurationInSeconds) || entry.Key.Equals(keyword))
                {
                    delete.Add(entry.Key);
                }
            }

            foreach (string d in delete)
            {
                _openObjectCache.Remove(d);
            }
        }

        #endregion

        #region Timeline


        /// <summary>
        /// Timeline results, handled the same way as the open-object cache: the Add method locks on
        /// it, sweeps and then inserts.
        /// </summary>
        private static Dictionary<string, Model.CacheResult<Object>> _timelineResponseCache =
            new Dictionary<string, Model.CacheResult<Object>>();

        public static Object GetTimelineResponses(string keyword)
        {
            DateTime currentTime = DateTime.Now;

            Model.CacheResult<Object> response;
            // Returns null both when the key is missing and when the entry is older than 15
            // seconds; the stale entry stays until the next Add.
            if (_timelineResponseCache.TryGetValue(keyword, out response)
                && currentTime.Subtract(response.TimeStamp) <= TimeSpan.FromSeconds(CachingDurationInSeconds))
            {
                return response.Cache;
            }

            return null;
        }

        public static void AddTimeLineResponseToCache(string keyword, Model.CacheResult<Object> result)
        {
            lock (_timelineResponseCache)
            {
                // Clears stale entries and any previous result for this keyword so the following
                // Add cannot hit a duplicate key.
                RemoveOldEntriesFromTimelineResponseCache(DateTime.Now, keyword);
                _timelineResponseCache.Add(keyword, result);
            }
        }

        private static void RemoveOldEntriesFromTimelineResponseCache(DateTime dateTime, string keyword)
        {
            List<string> delete = new List<string>();
            foreach (KeyValuePair<string, Model.CacheResult<Object>> entry in _timelineResponseCache)
            {
                if (dateTime.Subtract(entry.Value.TimeStamp) >= TimeSpan.FromSeconds(CachingDurationInSeconds) || entry.Key.Equals(keyword))
                {
                    delete.Add(entry.Key);
                }
            }

            foreach (string d in delete)
            {
                _timelineResponseCache.Remove(d);
            }
        }

        #endregion

        #region AllTracked

        /// <summary>
        /// All-tracked results, keyed and expired like the other three caches.
        /// </summary>
        private static Dictionary<string, Model.CacheResult<Object>> _allTrackedCache =
            new Dictionary<string, Model.CacheResult<Object>>();

        public static Object GetAllTrackedResponses(string keyword)
        {
            DateTime currentTime = DateTime.Now;

            Model.CacheResult<Object> response;
            if (_allTrackedCache.TryGetValue(keyword, out response)
                && currentTime.Subtract(response.TimeStamp) <= TimeSpan.FromSeconds(CachingDurationInSeconds))
            {
                return response.Cache;
            }

            return null;
        }

        public static void AddAllTrackedResponseToCache(string keyword, Model.CacheResult<Object> result)
        {
            lock (_allTrackedCache)
            {
                // Example: adding at 10:00:20 removes an entry stamped 10:00:05 under any key, but
                // keeps one stamped 10:00:06.
                RemoveOldEntriesFromAllTrackedResponseCache(DateTime.Now, keyword);
                _allTrackedCache.Add(keyword, result);
            }
        }

        private static void RemoveOldEntriesFromAllTrackedResponseCache(DateTime dateTime, string keyword)
        {
            List<string> delete = new List<string>();
            foreach (KeyValuePair<string, Model.CacheResult<Object>> entry in _allTrackedCache)
            {
                if (dateTime.Subtract(entry.Value.TimeStamp) >= TimeSpan.FromSeconds(CachingDurationInSeconds) || entry.Key.Equals(keyword))
                {
                    delete.Add(entry.Key);
                }
            }

            foreach (string d in delete)
            {
                _allTrackedCache.Remove(d);
            }
        }

        #endregion

        #region PerformanceData

        /// <summary>
        /// Performance-data results, with the same 15-second lifetime.
        /// </summary>
        private static Dictionary<string, Model.CacheResult<Object>> _performanceDataResponseCache =
            new Dictionary<string, Model.CacheResult<Object>>();

        public static Object GetPerformanceData(string keyword)
        {
            DateTime currentTime = DateTime.Now;

            Model.CacheResult<Object> response;
            if (_performanceDataResponseCache.TryGetValue(keyword, out response)
                && currentTime.Subtract(response.TimeStamp) <= TimeSpan.FromSeconds(CachingDurationInSeconds))
            {
                return response.Cache;
            }

            return null;
        }

        public static void AddPerformanceDataResponseToCache(string keyword, Model.CacheResult<Object> result)
        {
            lock (_performanceDataResponseCache)
            {
                // The sweep runs on every insert, so cache size is bounded by the keys added in
                // the last 15 seconds.
                RemoveOldEntriesFromPerformanceDataResponseCache(DateTime.Now, keyword);
                _performanceDataResponseCache.Add(keyword, result);
            }
        }

        private static void RemoveOldEntriesFromPerformanceDataResponseCache(DateTime dateTime, string keyword)
        {
            List<string> delete = new List<string>();
            foreach (KeyValuePair<string, Model.CacheResult<Object>> entry in _performanceDataResponseCache)
            {
                if (dateTime.Subtract(entry.Value.TimeStamp) >= TimeSpan.FromSeconds(CachingDurationInSeconds) || entry.Key.Equals(keyword))
                {
                    delete.Add(entry.Key);
                }
            }

            foreach (string d in delete)
            {
                _performanceDataResponseCache.Remove(d);
            }
        }

        #endregion

        #region ClearCaches

        /// <summary>
        /// Replaces each of the four dictionaries with a new empty one rather than clearing it, so
        /// every Get misses until results are added again.
        /// </summary>
        public static void ClearCaches()
        {
            _openObjectCache = new Dictionary<string, Model.CacheResult<Object>>();
            _timelineResponseCache = new Dictionary<string, Model.CacheResult<Object>>();
            _allTrackedCache = new Dictionary<string, Model.CacheResult<Object>>();
            _performanceDataResponseCache = new Dictionary<string, Model.CacheResult<Object>>();
        }
        #endregion
    }
}
