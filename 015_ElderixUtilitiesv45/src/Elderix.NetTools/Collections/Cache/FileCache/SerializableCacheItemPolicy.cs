/*
 * Holds a cache item's expiration settings in a form marked serializable, built from a
 * CacheItemPolicy or left empty.
 */
using System;
using System.Runtime.Caching;

namespace Elderix.Utilities.v45.Cache.FileCache {
    [Serializable]
    public class SerializableCacheItemPolicy {
        private TimeSpan _slidingExpiration;

        public DateTimeOffset AbsoluteExpiration { get; set; }
      
        public TimeSpan SlidingExpiration {
            get { return _slidingExpiration; }
            set {
                _slidingExpiration = value;
                // A positive sliding value replaces AbsoluteExpiration with the current time plus
                // that span, so setting 10 minutes gives now + 10 minutes; a zero or negative span
                // leaves AbsoluteExpiration unchanged.
                if (_slidingExpiration > new TimeSpan())
                    AbsoluteExpiration = DateTimeOffset.Now.Add(_slidingExpiration);
            }
        }

        public SerializableCacheItemPolicy(CacheItemPolicy policy) {
            AbsoluteExpiration = policy.AbsoluteExpiration;
            // Runs after AbsoluteExpiration is copied, so a positive sliding span in the source
            // policy overrides the copied absolute time.
            SlidingExpiration = policy.SlidingExpiration;
        }

        public SerializableCacheItemPolicy() {
            SlidingExpiration = new TimeSpan();
        }
    }
}
