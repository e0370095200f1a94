/*
 * Validation attribute that passes a DateTime on or after MinDate and lets every other value, null
 * included, pass; the error text is formatted with the member name and that date.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace Elderix.Utilities.v45.DataAnnotations
{
    public class DateMinAttribute : ValidationAttribute
    {
        /// <summary>
        /// Defaults the floor to 1 January 1753.
        /// </summary>
        public DateMinAttribute()
            : this(1753, 1, 1)
        {
        }

        public DateMinAttribute(int minYear, int minMonth, int minDay)
        {
            ErrorMessage = Properties.UtilitiesResource._DateValidAttributeErrorMessageString;
            MinDate = new DateTime(minYear, minMonth, minDay);
        }

        public DateTime MinDate { get; set; }

        public override string FormatErrorMessage(string name)
        {
            return String.Format(CultureInfo.CurrentCulture, ErrorMessageString, name, MinDate);
        }

        public override bool IsValid(object value)
        {
            if (!(value is DateTime))
            {
                return true;
            }

            var date = (DateTime)value;
            // Inclusive: a value equal to MinDate passes.
            return MinDate <= date;
        }
    }
}
