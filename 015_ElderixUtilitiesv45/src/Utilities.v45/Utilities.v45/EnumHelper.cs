/*
 * Enum utilities built on DisplayAttribute and on treating T as an int-backed enum. Names and
 * descriptions come from GetDisplayAttributeValues, which finds the enum field by the value's
 * ToString text. GetEnumInfo, GetNames, IsValid, Parse and GetFlagValues scan Enum.GetValues.
 * Their casts through int only work for enums whose underlying type is int.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace Elderix.Utilities.v45
{
    public static class EnumHelper<T> where T : struct
    {
        public static string GetDescription(T value)
        {
            var displayAttribute = GetDisplayAttributeValues(value);

            return displayAttribute.Description;
        }

        public static string GetDescription(T? value)
        {
            if (!value.HasValue)
            {
                return null;
            }

            var displayAttribute = GetDisplayAttributeValues(value.GetValueOrDefault());

            return displayAttribute.Description;
        }

        /// <summary>
        /// Looks up the field named by value.ToString(). A combined flags value such as "Read,
        /// Write", or an undefined number such as "42", has no such field, so an empty
        /// DisplayAttributeValues with Name null is returned. A field without the attribute gets
        /// its own name and a null description. Otherwise the attribute's GetName and
        /// GetDescription are used, which resolve through its ResourceType when one is set.
        /// </summary>
        internal static DisplayAttributeValues GetDisplayAttributeValues(T value)
        {
            var fi = value.GetType().GetField(value.ToString());
            var attributes = fi?.GetCustomAttributes(typeof(DisplayAttribute), false) as DisplayAttribute[];

            if (attributes == null)
            {
                return new DisplayAttributeValues();
            }

            return new DisplayAttributeValues
                   {
                       Name = attributes.Length > 0 ? attributes[0].GetName() : value.ToString(),
                       Description = attributes.Length > 0 ? attributes[0].GetDescription() : null
                   };
        }

        public static IEnumerable<EnumInfo<T>> GetEnumInfo(IEnumerable<T> values)
        {
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }

            // Lazy: the display lookups run only when the result is enumerated.
            return values.Select(x => new EnumInfo<T>(x, GetDisplayAttributeValues(x)));
        }

        public static IList<EnumInfo<T>> GetEnumInfo(bool ignoreZero = false)
        {
            // Zero is skipped only when ignoreZero is true, which is useful for a "None" member.
            // The list is built eagerly.
            return Enum.GetValues(typeof(T)).Cast<int>().Where(x => !ignoreZero || x != 0).Cast<T>().Select(x => new EnumInfo<T>(x, GetDisplayAttributeValues(x))).ToList();
        }

        /// <summary>
        /// Get the values of the specified 'flagged' enumeration.
        /// </summary>
        /// <param name="enumValue">Flagged value to extract flags from.</param>
        public static IEnumerable<T> GetFlagValues(T enumValue)
        {
            // Returns every defined member that shares at least one bit with enumValue. With
            // Read=1, Write=2 and All=3, a value of 1 yields Read and All. A zero-valued member
            // never matches. The result is lazy.
            return Enum.GetValues(typeof(T))
                        .Cast<object>()
                        .Where(value =>
                               ((int)value & (int)(object)enumValue) != 0)
                        .Select(value => (T)value);
        }

        public static string GetName(T value)
        {
            var displayAttribute = GetDisplayAttributeValues(value);

            return displayAttribute.Name;
        }

        public static string GetName(T? value)
        {
            if (!value.HasValue)
            {
                return null;
            }

            var displayAttribute = GetDisplayAttributeValues(value.GetValueOrDefault());

            return displayAttribute.Name;
        }

        public static IList<string> GetNames()
        {
            return Enum.GetValues(typeof(T)).Cast<T>().Select(x => GetDisplayAttributeValues(x).Name).ToList();
        }

        /// <summary>
        /// True only if some defined member has exactly this number. A combination of flags that is
        /// not declared as its own member is reported invalid.
        /// </summary>
        public static bool IsValid(int value)
        {
            return Enum.GetValues(typeof(T)).Cast<T>().Any(x => (int)(object)x == value);
        }

        public static bool IsValid(T value)
        {
            return Enum.GetValues(typeof(T)).Cast<T>().Any(x => (int)(object)x == (int)(object)value);
        }

        /// <summary>
        /// Returns the first member whose number equals value, in Enum.GetValues order, and throws
        /// ArgumentException if none does.
        /// </summary>
        public static T Parse(int value)
        {
            foreach (var match in Enum.GetValues(typeof(T)).Cast<T>().Where(x => (int)(object)x == value))
            {
                return match;
            }

            throw new ArgumentException($"Invalid enum value: {value}");
        }

        /// <summary>
        /// Same search as Parse, but returns defaultValue instead of throwing when no member
        /// matches.
        /// </summary>
        public static T Parse(int value, T defaultValue)
        {
            foreach (var match in Enum.GetValues(typeof(T)).Cast<T>().Where(x => (int)(object)x == value))
            {
                return match;
            }

            return defaultValue;
        }
    }

    /// <summary>
    /// Pairs an enum value with the name and description resolved for it. It can only be created
    /// inside this assembly.
    /// </summary>
    public class EnumInfo<T>
    {
        internal EnumInfo(T value, DisplayAttributeValues displayAttributeValues)
        {
            Value = value;
            Name = displayAttributeValues.Name;
            Description = displayAttributeValues.Description;
        }

        public string Description
        {
            get;
        }

        public string Name
        {
            get;
        }

        public T Value
        {
            get;
        }
    }
}
