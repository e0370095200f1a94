/*
 * Declares a key-based object cache that can insert entries with no expiry, an absolute expiry, or
 * dependencies on named database tables.
 */
using System;
using System.Collections.Generic;

namespace Elderix.Utilities.v45.Caching {
	public interface ICache {
		long Count { get; }
		long EffectivePercentagePhysicalMemoryLimit { get; }
		long EffectivePrivateBytesLimit { get; }
		object this[string key] { get; set; }
		object Get(string key);
		void Insert(string key, object value);
		void Insert(string key, object value, DateTime absoluteExpiration);
		/// <summary>
		/// Takes a fallback duration in minutes alongside the table names; the second overload also
		/// takes absolute and sliding expirations.
		/// </summary>
		void InsertWithSqlDependency(string key, object value, IEnumerable<string> tableNames, int fallbackDurationInMinutes);
		void InsertWithSqlDependency(string key, object value, IEnumerable<string> tableNames, int fallbackDurationInMinutes, DateTime absoluteExpiration, TimeSpan slidingExpiration);
		object Remove(string key);
	}
}
