/*
 * RangeAttribute variant that first runs the usual inclusive range check and then also requires
 * the value to be strictly above Minimum, so the lower bound becomes exclusive. Being marked
 * Obsolete, each use raises a compiler warning.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Elderix.Utilities.v45.DataAnnotations
{
    [Obsolete("Under development")]
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter
        , AllowMultiple = true)]
    public class RangeGreaterThanAttribute : RangeAttribute
    {
        public RangeGreaterThanAttribute(double minimum, double maximum)
            : base(minimum, maximum)
        {
        }

        public RangeGreaterThanAttribute(int minimum, int maximum)
            : base(minimum, maximum)
        {
        }

        public RangeGreaterThanAttribute(Type type, string minimum, string maximum)
            : base(type, minimum, maximum)
        {
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // ValidationResult.Success is null, so this is a null check; any failure from
            // RangeAttribute's own check, which passes null and empty strings, is returned
            // unchanged.
            var result = base.IsValid(value, validationContext);
            if (result != ValidationResult.Success)
            {
                return result;
            }
            
            var valueAsComparable = (IComparable)value;
            // A null value passes the base check but fails here.
            if (valueAsComparable == null)
            {
                return new ValidationResult(this.ErrorMessageString);
            }

            var minimumAsComparable = (IComparable)Minimum;
            if (minimumAsComparable == null)
            {
                return new ValidationResult(this.ErrorMessageString);
            }
            // Example with int bounds 1 and 10: the value 1 passes the base check, but CompareTo
            // returns 0, so it fails; 2 passes.
            return valueAsComparable.CompareTo(minimumAsComparable) > 0 ?
                ValidationResult.Success : 
                new ValidationResult(this.ErrorMessageString);
        }
    }
}
