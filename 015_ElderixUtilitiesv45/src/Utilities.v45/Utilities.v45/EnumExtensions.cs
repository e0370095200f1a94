/*
 * Extension methods that return the display name or description of an enum value, using
 * EnumHelper's DisplayAttribute lookup.
 */
namespace Elderix.Utilities.v45
{
    public static class EnumExtensions
    {
        public static string Description<T>(this T value) where T:struct
        {
            var enumHelper = EnumHelper<T>.GetDisplayAttributeValues(value);

            return enumHelper.Description;
        }

        public static string DisplayName<T>(this T value) where T:struct
        {
            var enumHelper = EnumHelper<T>.GetDisplayAttributeValues(value);

            return enumHelper.Name;
        }
    }
}
