/*
 * Validation attribute that limits how many elements an IList holds. A minimum and a maximum are
 * optional and count only once their setters have run; two flags record which bounds were set, and
 * both IsValid and FormatErrorMessage branch on them.
 */
using System;
using System.Collections;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace Elderix.Utilities.v45.DataAnnotations
{
    public class ElementCountAttribute : ValidationAttribute
    {
        public int Maximum
        {
            get { return _maximum; }
            set
            {
                // Negative input is stored as its absolute value, so -3 becomes 3; Math.Abs throws
                // OverflowException for int.MinValue.
                _maximum = Math.Abs(value);
                _maximumSet = true;
            }
        }

        public int Minimum
        {
            get { return _minimum; }
            set
            {
                _minimum = Math.Abs(value);
                _minimumSet = true;
            }
        }

        public override string FormatErrorMessage(string name)
        {
            if (_minimumSet && _maximumSet)
            {
                return string.Format(CultureInfo.CurrentCulture,
                    Properties.UtilitiesResource.ElementCountAttribute_FormatErrorMessageMinMax,
                    name, Minimum, Maximum);
            }

            // With only a minimum the Min text is used; otherwise the Max text, even when no bound
            // was set at all.
            return _minimumSet
                ? string.Format(CultureInfo.CurrentCulture,
                    Properties.UtilitiesResource.ElementCountAttribute_FormatErrorMessageMin, name, Minimum)
                : string.Format(CultureInfo.CurrentCulture,
                    Properties.UtilitiesResource.ElementCountAttribute_FormatErrorMessageMax, name, Maximum);
        }

        public override bool IsValid(object value)
        {
            var collection = value as IList;

            // Null, or a value that is not an IList, fails only when a minimum was set.
            if (collection == null)
            {
                return !_minimumSet;
            }
            if (_minimumSet && collection.Count < Minimum)
            {
                return false;
            }

            // With Minimum 2 and Maximum 5, counts 2 to 5 pass, 1 failed above and 6 fails here.
            return !_maximumSet || !(collection.Count > Maximum);
        }

        private int _maximum;
        private bool _maximumSet;
        private int _minimum;
        private bool _minimumSet;
    }
}
