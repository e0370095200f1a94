using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlTypes;

namespace Elderix.Utilities
{
    public static class StringExtensions
    {
        public static int ToInt(this string value, int defaultValue = 0)
        {
            return int.TryParse(value, out var result) ? result : defaultValue;
        }
    }

    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }
    }

    public static class EnumExtensions
    {
        /// <summary>The text of the value's Description attribute, or its name.</summary>
        public static string GetDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attribute?.Description ?? value.ToString();
        }
    }

    public static class DateTimeHelper
    {
        public static DateTime Now()
        {
            return DateTime.Now;
        }

        /// <summary>Keeps a date inside the range that SQL Server's DATETIME holds.</summary>
        public static DateTime EnsureSqlSafeDateTime(this DateTime value)
        {
            var min = SqlDateTime.MinValue.Value;
            var max = SqlDateTime.MaxValue.Value;
            return value < min ? min : value > max ? max : value;
        }
    }
}

namespace Elderix.Utilities.v45
{
    public static class ObjectExtensions
    {
        /// <summary>The item as a sequence of one.</summary>
        public static IEnumerable<T> AsEnumerable<T>(this T item)
        {
            yield return item;
        }
    }
}
