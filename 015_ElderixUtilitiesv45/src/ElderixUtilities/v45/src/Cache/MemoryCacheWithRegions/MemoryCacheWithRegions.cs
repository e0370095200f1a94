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

        private class SignaledChangeMonitor : ChangeMonitor
        {
            public override string UniqueId { get; } = Guid.NewGuid()
                                                           .ToString("N",
                                                                     CultureInfo.InvariantCulture);

            public SignaledChangeMonitor(string name = null)
            {
                _name = name;
                Signaled += OnSignalRaised;
                InitializationComplete();
            }

            public static void Signal(string name = null) { Signaled?.Invoke(null, new SignaledChangeEventArgs(name)); }

            protected override void Dispose(bool disposing) { Signaled -= OnSignalRaised; }

            private void OnSignalRaised(object sender, SignaledChangeEventArgs e)
            {
                if (string.IsNullOrWhiteSpace(e.Name) || String.Compare(e.Name,
                                                                        _name,
                                                                        StringComparison.OrdinalIgnoreCase)
                    == 0)
                {
                    OnChanged(null);
                    RegionCounts.AddOrUpdate(_name, 0, (s, l) => l - 1);
                }
            }

            private static event EventHandler<SignaledChangeEventArgs> Signaled;

            private readonly string _name;
        }

        #region :: Properties ::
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
            get { return CloneCacheItemPolicy(_defaultPolicy); }
            set { _defaultPolicy = value; }
        }

        public string DefaultRegion { get; set; }

        public override object this[string key]
        {
            get { return Get(key, DefaultRegion); }
            set { Set(key, value, DefaultPolicy, DefaultRegion); }
        }

        public long MaxCacheSize => CacheMemoryLimit;
        #endregion

        public string[] GetKeys(string regionName = null)
        {
            return this.Where(kvp => kvp.Key.StartsWith($"region={regionName};") && !kvp.Key.EndsWith("_Policy"))
                       .Select(kvp => kvp.Key)
                       .ToArray();
        }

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
            policy.ChangeMonitors.Add(new SignaledChangeMonitor(regionName ?? DefaultRegion));
            CacheItemPolicy clonedPolicy = CloneCacheItemPolicy(policy);
            clonedPolicy.ChangeMonitors.Add(new SignaledChangeMonitor(regionName ?? DefaultRegion));

            RegionCounts.AddOrUpdate(regionName ?? DefaultRegion, 2, (s, l) => l + 2);

            if (Get(key, regionName) == null)
            {
                base.Set($"{CreateKeyWithRegion(key, regionName ?? DefaultRegion)}_Policy", policy, clonedPolicy);
            }

            return base.AddOrGetExisting(CreateKeyWithRegion(key, regionName ?? DefaultRegion), value, policy);
        }

        public void ClearCache(string regionName = null) { SignaledChangeMonitor.Signal(regionName ?? DefaultRegion); }

        public override bool Contains(string key, string regionName = null)
        {
            return base.Contains(CreateKeyWithRegion(key, regionName ?? DefaultRegion));
        }

        public void Flush(string regionName = null)
        { throw new NotImplementedException("MemoryCaches never need to be flushed manually!"); }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator(string regionName)
        {
            return this.Where(kvp => kvp.Key.StartsWith($"region={regionName};") && !kvp.Key.EndsWith("_Policy")).GetEnumerator();
        }

        public override object Get(string key, string regionName = null)
        { return base.Get(CreateKeyWithRegion(key, regionName ?? DefaultRegion)); }

        public long GetCacheSize(string regionName = null)
        {
            if (regionName != null)
            {
                throw new ArgumentOutOfRangeException(nameof(regionName),
                                                      "This method does not take individual regions!");
            }

            return CurrentCacheSize;
        }

        public override long GetCount(string regionName = null)
        {
            RegionCounts.TryGetValue(regionName ?? DefaultRegion, out long count);
            return count / 2;
        }

        public CacheItemPolicy GetPolicy(string key, string regionName = null)
        {
            return (CacheItemPolicy) base.Get($"{CreateKeyWithRegion(key, regionName ?? DefaultRegion)}_Policy");
        }

        public override object Remove(string key, string regionName = null)
        { return base.Remove(CreateKeyWithRegion(key, regionName ?? DefaultRegion)); }

        public override void Set(
            string key,
            object value,
            CacheItemPolicy policy,
            string regionName = null)
        {
            policy.ChangeMonitors.Add(new SignaledChangeMonitor(regionName ?? DefaultRegion));
            CacheItemPolicy clonedPolicy = CloneCacheItemPolicy(policy);
            clonedPolicy.ChangeMonitors.Add(new SignaledChangeMonitor(regionName ?? DefaultRegion));

            RegionCounts.AddOrUpdate(regionName ?? DefaultRegion, 2, (s, l) => l + 2);

            base.Set(CreateKeyWithRegion(key, regionName ?? DefaultRegion), value, policy);
            base.Set($"{CreateKeyWithRegion(key, regionName ?? DefaultRegion)}_Policy", policy, clonedPolicy);
        }

        private CacheItemPolicy _defaultPolicy;
        private static readonly ConcurrentDictionary<string, long> RegionCounts = new ConcurrentDictionary<string, long>();
        long IElderixCache.Trim(int percent) => Trim(percent);
    }
}
