/*
 * Emulates named regions on a single MemoryCache by rewriting each key to include its region. Each
 * Set or AddOrGetExisting attaches a change monitor named after the region, so ClearCache can
 * evict a whole region by raising one static signal that matching monitors turn into change
 * notifications. A static per-region counter rises on each add and falls when a monitor is
 * disposed, and GetCount reports it. A null region is counted and cleared under a per-instance
 * GUID but keyed under the null_region prefix.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Reflection;
using System.Runtime.Caching;

namespace Common.Cache
{
    public class MemoryCacheWithRegions : MemoryCache
    {
        /// <summary>
        /// Static, so counts for a named region are shared by every instance, and it is the one
        /// lock used for counting and signal handling.
        /// </summary>
        private static readonly Dictionary<string, long> RegionCounts = new Dictionary<string, long>();
        /// <summary>
        /// A fresh GUID per instance stands in for a null region in counts and monitors, keeping
        /// each instance's null region apart.
        /// </summary>
        private readonly string _defaultRegion = Guid.NewGuid().ToString();

        /// <summary>
        /// If the private field is not found, the null-conditional chain skips the assignment
        /// without error.
        /// </summary>
        public MemoryCacheWithRegions()
            : base("defaultCustomCache", (NameValueCollection)null)
        {
            //nulling _onUnhandledException as we are using custom _defaultRegion instead of null to prevent memory leak issue
            GetType()
                .BaseType?
                .GetField("_onUnhandledException", BindingFlags.Instance | BindingFlags.NonPublic)
                ?.SetValue(this, null);
        }

        public override void Set(string key, object value, CacheItemPolicy policy, string regionName = null)
        {
            lock (RegionCounts)
            {
                // The policy must not be null, since its ChangeMonitors collection is used
                // directly; the monitor ties this entry to its region's clear signal.
                policy.ChangeMonitors.Add(new SignaledChangeMonitor(regionName ?? _defaultRegion));

                if (!RegionCounts.ContainsKey(regionName ?? _defaultRegion))
                {
                    RegionCounts.Add(regionName ?? _defaultRegion, 0);
                }
                // Counted on every call, even when an existing key is overwritten; the count drops
                // only as monitors are disposed.
                RegionCounts[regionName ?? _defaultRegion]++;
                base.Set(CreateKeyWithRegion(key, regionName), value, policy);
            }
        }

        public override object AddOrGetExisting(string key, object value, CacheItemPolicy policy, string regionName = null)
        {
            lock (RegionCounts)
            {
                var monitor = new SignaledChangeMonitor(regionName ?? _defaultRegion);
                policy.ChangeMonitors.Add(monitor);

                if (!RegionCounts.ContainsKey(regionName ?? _defaultRegion))
                {
                    RegionCounts.Add(regionName ?? _defaultRegion, 0);
                }
                RegionCounts[regionName ?? _defaultRegion]++;

                var existing = base.AddOrGetExisting(CreateKeyWithRegion(key, regionName), value, policy);
                // A non-null result means the key was already present and nothing new was stored,
                // so the new monitor is disposed, which undoes the increment: a count of 2 goes to
                // 3 above and back to 2 here.
                if (existing != null)
                {
                    monitor.Dispose();
                }
                return existing;
            }
        }

        public override object Get(string key, string regionName = null)
        {
            // Reads only rewrite the key, so they must pass the same region name used when
            // writing.
            return base.Get(CreateKeyWithRegion(key, regionName));
        }

        public override object Remove(string key, string regionName = null)
        {
            return base.Remove(CreateKeyWithRegion(key, regionName));
        }

        public override bool Contains(string key, string regionName = null)
        {
            return base.Contains(CreateKeyWithRegion(key, regionName));
        }

        /// <summary>
        /// Adds the CacheRegions flag so callers that check capabilities see region support.
        /// </summary>
        public override DefaultCacheCapabilities DefaultCacheCapabilities => base.DefaultCacheCapabilities | DefaultCacheCapabilities.CacheRegions;

        public override long GetCount(string regionName = null)
        {
            lock (RegionCounts)
            {
                // A region never seen leaves count at its default of 0.
                RegionCounts.TryGetValue(regionName ?? _defaultRegion, out long count);
                return count;
            }
        }

        public void ClearCache(string regionName = null)
        {
            // Reaches matching monitors in every instance; an empty or whitespace region name
            // matches all monitors and clears every region.
            SignaledChangeMonitor.Signal(regionName ?? _defaultRegion);
        }

        private string CreateKeyWithRegion(string key, string region)
        {
            // Example: key "Emp" in region "A" becomes "region=A;key=Emp".
            return "region=" + (region ?? "null_region") + ";key=" + key;
        }

        public class SignaledChangeEventArgs : EventArgs
        {
            public string Name { get; }

            public SignaledChangeEventArgs(string name = null)
            {
                Name = name;
            }
        }

        private class SignaledChangeMonitor : ChangeMonitor
        {
            public override string UniqueId { get; } = Guid.NewGuid().ToString("N", CultureInfo.InvariantCulture);
            /// <summary>
            /// Static, so one Signal call reaches monitors of every cache instance.
            /// </summary>
            private static event EventHandler<SignaledChangeEventArgs> Signaled;

            private readonly string _name;

            public SignaledChangeMonitor(string name = null)
            {
                _name = name;
                // Subscribes before InitializationComplete, which a ChangeMonitor constructor must
                // call to finish setup.
                Signaled += OnSignalRaised;
                InitializationComplete();
            }

            public static void Signal(string name = null)
            {
                Signaled?.Invoke(null, new SignaledChangeEventArgs(name));
            }

            protected override void Dispose(bool disposing)
            {
                // Unsubscribing stops later signals from reaching a disposed monitor.
                Signaled -= OnSignalRaised;
                lock (RegionCounts)
                {
                    // Guarded because the name may have no entry in the counts.
                    if (RegionCounts.ContainsKey(_name))
                    {
                        RegionCounts[_name]--;
                    }
                }
            }

            private void OnSignalRaised(object sender, SignaledChangeEventArgs e)
            {
                lock (RegionCounts)
                {
                    // The match ignores case, so a signal for "a" also clears region "A".
                    if (string.IsNullOrWhiteSpace(e.Name) ||
                        string.Compare(e.Name, _name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        OnChanged(null);
                    }
                }
            }
        }
    }
}
