using System;

namespace Elderix.Utilities.v45
{
    public static class StringHelper
    {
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

        public static T ToEnum<T>(this string value, T defaultValue) where T : struct, IConvertible
        {
            if (!typeof (T).IsEnum)
            {
                throw new ArgumentException(@"T must be an enumerated type");
            }

            T result;

            return Enum.TryParse(value, out result) ? result : defaultValue;
        }
    }
}
