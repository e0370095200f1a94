/*
 * Validation attribute that passes only values strictly greater than Min after conversion to
 * double; null fails.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace Elderix.Utilities.v45.DataAnnotations
{
    public class GreaterThanAttribute : ValidationAttribute
    {
        public GreaterThanAttribute()
            : this(0)
        {
        }

        public GreaterThanAttribute(double min)
        {
            ErrorMessage = Properties.UtilitiesResource._GreaterThanAttributeErrorMessageString;
            Min = min;
        }

        public double Min { get; set; }

        public override string FormatErrorMessage(string name)
        {
            return String.Format(CultureInfo.CurrentCulture, ErrorMessageString, name, Min);
        }

        public override bool IsValid(object value)
        {
            if (value == null)
            {
                return false;
            }

            return Min < Convert.ToDouble(value);
        }
    }
}
