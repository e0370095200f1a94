/*
 * Holds fixed English texts as static properties: display names for trace log fields and format
 * strings for validation messages. Each property returns a constant literal, so the texts never
 * depend on culture or resource files.
 */
namespace Elderix.Utilities.v45.Properties
{
    /// <summary>
    /// The texts of the utilities (display names of the trace log and the validation messages).
    /// </summary>
    public static class UtilitiesResource
    {
        /// <summary>
        /// These are display names. Several differ from the property name only by spacing; for
        /// example, ThreadId gives "Thread Id".
        /// </summary>
        public static string Id => "Id";
        public static string ErrorId => "Error Id";
        public static string Type => "Type";
        public static string Source => "Source";
        public static string Date => "Date";
        public static string Message => "Message";
        public static string TextMessage => "Text Message";
        public static string ThreadId => "Thread Id";
        public static string Username => "Username";

        /// <summary>
        /// These are format strings for string.Format, where {0} is the field name and the later
        /// slots are limits. Formatting this one with "Quantity" and 0 gives "The field Quantity
        /// must be greater than 0."
        /// </summary>
        public static string _GreaterThanAttributeErrorMessageString => "The field {0} must be greater than {1}.";
        /// <summary>
        /// The :d specifier writes only the date, in the short date pattern of the culture used for
        /// formatting.
        /// </summary>
        public static string _DateValidAttributeErrorMessageString => "The field {0} must be a date on or after {1:d}.";
        public static string _DateRangeAttributeErrorMessageString => "The field {0} must be a date between {1:d} and {2:d}.";
        public static string _RequiredIfHasValueAttributeErrorMessage => "The field {0} is required when {1} has a value.";
        public static string TheEmailContainsInvalidCharacters => "The email contains invalid characters.";
        /// <summary>
        /// There are three variants so that a count rule with only a minimum, or only a maximum,
        /// can name just that limit.
        /// </summary>
        public static string ElementCountAttribute_FormatErrorMessageMinMax => "The field {0} must have between {1} and {2} elements.";
        public static string ElementCountAttribute_FormatErrorMessageMin => "The field {0} must have at least {1} elements.";
        public static string ElementCountAttribute_FormatErrorMessageMax => "The field {0} must have at most {1} elements.";
    }
}
