/*
 * Declares a cache-aside helper over an ICache. Each GetOrSet overload pairs a key with a callback
 * that produces the value. Expiry is given as minutes, an absolute time, or table names with a
 * fallback duration. The class constraint on T means value types cannot be passed directly.
 */
using System;
using System.Collections.Generic;

namespace Elderix.Utilities.v45.Caching {
	public interface ICacheService {
		ICache Cache { get; }
		T GetOrSet<T>(string cacheKey, Func<T> getItemCallback) where T : class;
		T GetOrSet<T>(string cacheKey, int durationInMinutes, Func<T> getItemCallback) where T : class;
		T GetOrSet<T>(string cacheKey, DateTime absoluteExpiration, Func<T> getItemCallback) where T : class;
		/// <summary>
		/// Takes a key format plus an id, and the callback receives that id rather than taking no
		/// arguments.
		/// </summary>
		T GetOrSet<T, TId>(string cacheKeyFormat, TId id, int durationInMinutes, Func<TId, T> getItemCallback) where T : class;
		T GetOrSet<T, TId>(string cacheKeyFormat, TId id, DateTime absoluteExpiration, Func<TId, T> getItemCallback) where T : class;
		/// <summary>
		/// Accepts the table names as a single string, while the next overload takes them as a
		/// sequence.
		/// </summary>
		T GetOrSetWithSqlDependency<T>(string cacheKey, string tableNames, int fallbackDurationInMinutes, Func<T> getItemCallback) where T : class;
		T GetOrSetWithSqlDependency<T>(string cacheKey, IEnumerable<string> tableNames, int fallbackDurationInMinutes, Func<T> getItemCallback) where T : class;
	}
}
