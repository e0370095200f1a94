/*
 * Wraps the platform MemoryCache to emulate named regions by storing each value under the
 * composite key "region=R;key=K", with a second entry holding the caller's policy under the same
 * key plus "_Policy". A per-region counter goes up by two when a new key is stored and down by one
 * as each of the pair is removed or signaled away, so GetCount halves it. Region clearing uses a
 * private ChangeMonitor attached to both entries: a static signal evicts every monitored entry
 * whose region name matches. Calls that omit a region fall back to DefaultRegion, a fresh GUID
 * string per instance.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Caching;

namespace Elderix.Utilities.v45.Cache.MemoryCacheWithRegions
{
    public class MemoryCacheWithRegions : MemoryCache, IElderixCache
    {
        #region :: Constructors ::
        internal MemoryCacheWithRegions(string name, NameValueCollection config = null)
            : base(name, config)
        {
            // Clears the base class's private "_onUnhandledException" field by reflection; the
            // null-conditional chain skips this if the field is absent.
            GetType().BaseType?.GetField("_onUnhandledException", BindingFlags.Instance | BindingFlags.NonPublic)
                   ?.SetValue(this, null);
            DefaultRegion = Guid.NewGuid().ToString();
            DefaultPolicy = new CacheItemPolicy();
        }
        #endregion

        public class SignaledChangeEventArgs : EventArgs
        {
            public SignaledChangeEventArgs(string name = null) { Name = name; }

            public string Name { get; }
        }

        /// <summary>
        /// Each instance watches one cache entry; OnChanged(null) tells the cache that the
        /// dependency changed, which evicts that entry.
        /// </summary>
        private class SignaledChangeMonitor : ChangeMonitor
        {
            public override string UniqueId { get; } = Guid.NewGuid()
                                                           .ToString("N",
                                                                     CultureInfo.InvariantCulture);

            public SignaledChangeMonitor(string name = null) : this(null, name) { }

            /// <summary>
            /// Subscribes to the shared static event before InitializationComplete, so a signal
            /// raised during construction is still delivered.
            /// </summary>
            public SignaledChangeMonitor(ConcurrentDictionary<string, long> counts, string name)
            {
                _counts = counts;
                _name = name;
                Signaled += OnSignalRaised;
                InitializationComplete();
            }

            /// <summary>
            /// A null or whitespace name fires every live monitor; otherwise only those whose
            /// region matches ignoring case. Being static, it reaches monitors of every instance in
            /// the process.
            /// </summary>
            public static void Signal(string name = null) { Signaled?.Invoke(null, new SignaledChangeEventArgs(name)); }

            /// <summary>
            /// Unsubscribing here keeps the static event from holding evicted monitors alive.
            /// </summary>
            protected override void Dispose(bool disposing) { Signaled -= OnSignalRaised; }

            private void OnSignalRaised(object sender, SignaledChangeEventArgs e)
            {
                if (string.IsNullOrWhiteSpace(e.Name) || String.Compare(e.Name,
                                                                        _name,
                                                                        StringComparison.OrdinalIgnoreCase)
                    == 0)
                {
                    OnChanged(null);
                    // Decrements once per fired monitor, so a value and its policy entry together
                    // cancel the +2 added when stored; a missing region is added as 0.
                    _counts?.AddOrUpdate(_name, 0, (s, l) => l - 1);
                }
            }

            private static event EventHandler<SignaledChangeEventArgs> Signaled;

            private readonly string _name;

            private readonly ConcurrentDictionary<string, long> _counts;
        }

        #region :: Properties ::
        /// <summary>
        /// Follows the private chain _stats, _cacheMemoryMonitor, _sizedRef, ApproximateSize; if
        /// any link is missing it returns 0 instead of throwing.
        /// </summary>
        public long CurrentCacheSize
        {
            get
            {
                FieldInfo statsInfo = typeof(MemoryCache).GetField("_stats",
                                                                   BindingFlags.NonPublic | BindingFlags.Instance);
                object stats = statsInfo?.GetValue(this);

                FieldInfo cacheMonitor =
                    stats?.GetType().GetField("_cacheMemoryMonitor",
                                              BindingFlags.Instance | BindingFlags.NonPublic);
                object memoryMonitor = cacheMonitor?.GetValue(stats);

                FieldInfo sizedInfo = memoryMonitor?.GetType().GetField("_sizedRef", BindingFlags.NonPublic | BindingFlags.Instance);
                object sizedInstance = sizedInfo?.GetValue(memoryMonitor);

                PropertyInfo sizeProperty =
                    sizedInstance?.GetType().GetProperty("ApproximateSize", BindingFlags.Instance | BindingFlags.NonPublic);

                if (sizeProperty != null)
                {
                    return (long) sizeProperty.GetValue(sizedInstance, null);
                }

                return 0;
            }
        }

        public override DefaultCacheCapabilities DefaultCacheCapabilities
            => base.DefaultCacheCapabilities | DefaultCacheCapabilities.CacheRegions;

        public CacheItemPolicy DefaultPolicy
        {
            // Returns a copy on each read, so callers cannot change the stored default; the copy
            // carries no ChangeMonitors.
            get { return CloneCacheItemPolicy(_defaultPolicy); }
            set { _defaultPolicy = value; }
        }

        public string DefaultRegion { get; set; }

        /// <summary>
        /// Always targets DefaultRegion, and each write gets a fresh copy of DefaultPolicy.
        /// </summary>
        public override object this[string key]
        {
            get { return Get(key, DefaultRegion); }
            set { Set(key, value, DefaultPolicy, DefaultRegion); }
        }

        public long MaxCacheSize => CacheMemoryLimit;
        #endregion

        /// <summary>
        /// Scans every entry in the cache. For region "r", the key "region=r;key=a" yields "a";
        /// policy entries, and any key ending in "_Policy", are skipped.
        /// </summary>
        public string[] GetKeys(string regionName = null)
        {
            string prefix = $"region={regionName ?? DefaultRegion};key=";
            return this.Where(kvp => kvp.Key.StartsWith(prefix) && !kvp.Key.EndsWith("_Policy"))
                       .Select(kvp => kvp.Key.Substring(prefix.Length))
                       .ToArray();
        }

        /// <summary>
        /// Copies expirations, priority and both callbacks but not ChangeMonitors, which callers
        /// add separately.
        /// </summary>
        private CacheItemPolicy CloneCacheItemPolicy(CacheItemPolicy policy)
        {
            var result = new CacheItemPolicy
                         {
                             AbsoluteExpiration = policy.AbsoluteExpiration,
                             SlidingExpiration = policy.SlidingExpiration,
                             Priority = policy.Priority,
                             RemovedCallback = policy.RemovedCallback,
                             UpdateCallback = policy.UpdateCallback
                         };

            return result;
        }

        /// <summary>
        /// Only gets a null region if a caller passes one through without the DefaultRegion
        /// fallback.
        /// </summary>
        private string CreateKeyWithRegion(string key, string region) { return $"region={region ?? "null_region"};key={key}"; }

        public override object AddOrGetExisting(
            string key,
            object value,
            DateTimeOffset absoluteExpiration,
            string regionName = null)
        {
            var policy = new CacheItemPolicy { AbsoluteExpiration = absoluteExpiration };

            return AddOrGetExisting(key, value, policy, regionName);
        }

        public override object AddOrGetExisting(
            string key,
            object value,
            CacheItemPolicy policy,
            string regionName = null)
        {
            CacheItemPolicy itemPolicy = CloneCacheItemPolicy(policy);
            // Caller-supplied monitors go only onto the value entry, not onto the policy entry.
            foreach (ChangeMonitor monitor in policy.ChangeMonitors)
            {
                itemPolicy.ChangeMonitors.Add(monitor);
            }

            // The signal monitor, policy entry and count increase are added only when no value
            // exists yet; otherwise base.AddOrGetExisting returns the existing value and the new
            // one is discarded.
            if (Get(key, regionName) == null)
            {
                itemPolicy.ChangeMonitors.Add(new SignaledChangeMonitor(RegionCounts, regionName ?? DefaultRegion));
                CacheItemPolicy clonedPolicy = CloneCacheItemPolicy(policy);
                // The policy entry gets its own monitor instance, because a ChangeMonitor can
                // notify only once and so belongs to a single entry.
                clonedPolicy.ChangeMonitors.Add(new SignaledChangeMonitor(RegionCounts, regionName ?? DefaultRegion));

                RegionCounts.AddOrUpdate(regionName ?? DefaultRegion, 2, (s, l) => l + 2);

                base.Set($"{CreateKeyWithRegion(key, regionName ?? DefaultRegion)}_Policy", policy, clonedPolicy);
            }

            return base.AddOrGetExisting(CreateKeyWithRegion(key, regionName ?? DefaultRegion), value, itemPolicy);
        }

        /// <summary>
        /// Evicts both entries for every key in the region through their monitors; a null region
        /// means DefaultRegion, not every region.
        /// </summary>
        public void ClearCache(string regionName = null) { SignaledChangeMonitor.Signal(regionName ?? DefaultRegion); }

        public override bool Contains(string key, string regionName = null)
        {
            return base.Contains(CreateKeyWithRegion(key, regionName ?? DefaultRegion));
        }

        public void Flush(string regionName = null)
        { throw new NotImplementedException("MemoryCaches never need to be flushed manually!"); }

        /// <summary>
        /// Same filter as GetKeys, pairing each stripped key with its value.
        /// </summary>
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator(string regionName)
        {
            string prefix = $"region={regionName ?? DefaultRegion};key=";
            return this.Where(kvp => kvp.Key.StartsWith(prefix) && !kvp.Key.EndsWith("_Policy"))
                       .Select(kvp => new KeyValuePair<string, object>(kvp.Key.Substring(prefix.Length), kvp.Value))
                       .GetEnumerator();
        }

        public override object Get(string key, string regionName = null)
        { return base.Get(CreateKeyWithRegion(key, regionName ?? DefaultRegion)); }

        public long GetCacheSize(string regionName = null)
        {
            // Only the whole-cache size is available, so any region name is rejected.
            if (regionName != null)
            {
                throw new ArgumentOutOfRangeException(nameof(regionName),
                                                      "This method does not take individual regions!");
            }

            return CurrentCacheSize;
        }

        public override long GetCount(string regionName = null)
        {
            // An unknown region leaves count at 0. Example: three new keys give 6, and 6 / 2 = 3.
            RegionCounts.TryGetValue(regionName ?? DefaultRegion, out long count);
            return count / 2;
        }

        public CacheItemPolicy GetPolicy(string key, string regionName = null)
        {
            // Returns the original policy object passed to Set or AddOrGetExisting, or null if
            // none is stored.
            return (CacheItemPolicy) base.Get($"{CreateKeyWithRegion(key, regionName ?? DefaultRegion)}_Policy");
        }

        public override object Remove(string key, string regionName = null)
        {
            // Removing the value and its policy entry each subtract one, so a full pair removed
            // restores the earlier count.
            object removed = base.Remove(CreateKeyWithRegion(key, regionName ?? DefaultRegion));
            if (removed != null)
            {
                RegionCounts.AddOrUpdate(regionName ?? DefaultRegion, 0, (s, l) => l - 1);
            }

            if (base.Remove($"{CreateKeyWithRegion(key, regionName ?? DefaultRegion)}_Policy") != null)
            {
                RegionCounts.AddOrUpdate(regionName ?? DefaultRegion, 0, (s, l) => l - 1);
            }

            return removed;
        }

        public override void Set(
            string key,
            object value,
            CacheItemPolicy policy,
            string regionName = null)
        {
            CacheItemPolicy itemPolicy = CloneCacheItemPolicy(policy);
            foreach (ChangeMonitor monitor in policy.ChangeMonitors)
            {
                itemPolicy.ChangeMonitors.Add(monitor);
            }

            // A fresh signal monitor for the value entry and another for the policy entry, so
            // ClearCache can evict both.
            itemPolicy.ChangeMonitors.Add(new SignaledChangeMonitor(RegionCounts, regionName ?? DefaultRegion));
            CacheItemPolicy clonedPolicy = CloneCacheItemPolicy(policy);
            clonedPolicy.ChangeMonitors.Add(new SignaledChangeMonitor(RegionCounts, regionName ?? DefaultRegion));

            // The existence check runs before the writes, so overwriting an existing key does not
            // add 2 again.
            if (!Contains(key, regionName))
            {
                RegionCounts.AddOrUpdate(regionName ?? DefaultRegion, 2, (s, l) => l + 2);
            }

            base.Set(CreateKeyWithRegion(key, regionName ?? DefaultRegion), value, itemPolicy);
            base.Set($"{CreateKeyWithRegion(key, regionName ?? DefaultRegion)}_Policy", policy, clonedPolicy);
        }

        private CacheItemPolicy _defaultPolicy;
        /// <summary>
        /// Maps region name to twice its number of stored keys.
        /// </summary>
        private readonly ConcurrentDictionary<string, long> RegionCounts = new ConcurrentDictionary<string, long>();
        /// <summary>
        /// Forwards to MemoryCache.Trim, which removes the given percentage of entries and returns
        /// how many were removed.
        /// </summary>
        long IElderixCache.Trim(int percent) => Trim(percent);
    }
}
