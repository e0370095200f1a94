/*
 * Validation attribute that passes a DateTime between MinDate and MaxDate, both included, and lets
 * any value that is not a DateTime pass; the error text receives the member name, MinDate and
 * MaxDate.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace Elderix.Utilities.v45.DataAnnotations
{
    public class DateRangeAttribute : RangeAttribute
    {
        /// <summary>
        /// Defaults to the range 1 January 1753 through 31 December 9999.
        /// </summary>
        public DateRangeAttribute()
            : this(1753, 1, 1, 9999, 12, 31)
        {
        }

        /// <summary>
        /// The base gets typeof(DateTime) with null bounds; the real bounds live in MinDate and
        /// MaxDate, which the IsValid override compares directly, so the base range check is never
        /// used. DateTime's constructor throws ArgumentOutOfRangeException for an impossible date
        /// such as month 13.
        /// </summary>
        public DateRangeAttribute(int minYear, int minMonth, int minDay, int maxYear, int maxMonth, int maxDay)
            : base(typeof(DateTime), null, null)
        {
            ErrorMessage = Properties.UtilitiesResource._DateRangeAttributeErrorMessageString;
            MaxDate = new DateTime(maxYear, maxMonth, maxDay);
            MinDate = new DateTime(minYear, minMonth, minDay);
        }

        public DateTime MaxDate { get; set; }
        public DateTime MinDate { get; set; }

        public override string FormatErrorMessage(string name)
        {
            // Placeholders: {0} the member name, {1} MinDate, {2} MaxDate.
            return string.Format(CultureInfo.CurrentCulture, ErrorMessageString, name, MinDate, MaxDate);
        }

        public override bool IsValid(object value)
        {
            if (!(value is DateTime))
            {
                return true;
            }

            var date = (DateTime)value;
            return MinDate <= date && date <= MaxDate;
        }
    }
}
