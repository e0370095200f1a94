/*
 * Adds helpers for reading ADO.NET records and bounding dates. One is a typed column read that
 * maps database nulls to default values, and the other clamps a date into SQL Server's DATETIME
 * range.
 */
using System;
using System.Data;
using System.Data.SqlTypes;

namespace Elderix.Utilities.ADO
{
    public static class DataRecordExtensions
    {
        public static T GetValue<T>(this IDataRecord record, int index)
        {
            var value = record.GetValue(index);
            // A NULL column arrives as DBNull and yields default(T): null for reference and
            // nullable types, and 0 for int.
            if (value == null || value is DBNull)
            {
                return default(T);
            }
            // For int? the target type becomes int, because ChangeType cannot convert to a
            // Nullable type; the boxed int then casts to int?. The invariant culture means a
            // string "1.5" reads as 1.5 when T is decimal.
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public static class DateTimeExtensions
    {
        /// <summary>Keeps a date inside the range that SQL Server's DATETIME holds.</summary>
        public static DateTime EnsureSqlSafeDateTime(this DateTime value)
        {
            var min = SqlDateTime.MinValue.Value;
            var max = SqlDateTime.MaxValue.Value;
            // Values outside the range are pinned to the nearest end, so DateTime.MinValue becomes
            // the SQL minimum. Values inside the range pass unchanged.
            return value < min ? min : value > max ? max : value;
        }
    }
}
