/*
 * String extensions that convert text to enum values, double single quotes for embedding in an SQL
 * literal, and cut strings to a maximum length.
 */
using System;

namespace Elderix.Utilities
{
    public static class StringHelper
    {
        /// <summary>
        /// Enum.TryParse accepts member names and numeric strings. A number that no member defines,
        /// such as "42", still parses. Null or unmatched text throws InvalidOperationException.
        /// </summary>
        public static T ToEnum<T>(this string value) where T : struct, IConvertible
        {
            if (!typeof (T).IsEnum)
            {
                throw new ArgumentException(@"T must be an enumerated type");
            }

            T result;

            if (Enum.TryParse(value, out result))
            {
                return result;
            }

            throw new InvalidOperationException(string.Format("'{0} can not be converted to enum value of type {1}.", value, typeof (T).Name));
        }

        /// <summary>
        /// Same parsing as above, but defaultValue is returned for null or unmatched text.
        /// </summary>
        public static T ToEnum<T>(this string value, T defaultValue) where T : struct, IConvertible
        {
            if (!typeof (T).IsEnum)
            {
                throw new ArgumentException(@"T must be an enumerated type");
            }

            T result;

            return Enum.TryParse(value, out result) ? result : defaultValue;
        }

        /// <summary>The text as the inside of an SQL string literal (quotes doubled).</summary>
        public static string PrepareAsSqlValue(string value)
        {
            // For example, "it's" becomes "it''s".
            return value?.Replace("'", "''");
        }

        /// <summary>The text cut to at most maxLength characters (null stays null).</summary>
        public static string ShortenString(this string value, int maxLength)
        {
            // For example, "abcdef" with a maxLength of 3 gives "abc". A negative maxLength on a
            // non-null string makes Substring throw.
            return value != null && value.Length > maxLength ? value.Substring(0, maxLength) : value;
        }
    }
}
