/*
 * RangeAttribute whose range check applies only while another property, looked up by name on the
 * validated object, equals Condition. Null always goes to the base check, which RangeAttribute
 * passes. When the condition does not hold, blank or non-string values are still sent to the range
 * check and everything else passes. AllowMultiple lets several such rules sit on one member.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Elderix.Utilities.v45.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter
        , AllowMultiple = true)]
    public class RangeIfAttribute : RangeAttribute
    {
        /// <summary>
        /// Each constructor forwards its bounds to the matching RangeAttribute overload and stores
        /// the other property's name and the value it must equal.
        /// </summary>
        public RangeIfAttribute(string otherProperty, object condition, double minimum, double maximum)
            : base(minimum, maximum)
        {
            OtherProperty = otherProperty;
            Condition = condition;
        }

        public RangeIfAttribute(string otherProperty, object condition, int minimum, int maximum)
            : base(minimum, maximum)
        {
            OtherProperty = otherProperty;
            Condition = condition;
        }

        public RangeIfAttribute(string otherProperty, object condition, Type type, string minimum, string maximum)
            : base(type, minimum, maximum)
        {
            OtherProperty = otherProperty;
            Condition = condition;
        }

        protected object Condition { get; }
        protected string OtherProperty { get; }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // A missing property name throws rather than passing.
            var otherProperty = validationContext.ObjectInstance.GetType().GetProperty(OtherProperty);
            if (otherProperty == null)
            {
                throw new InvalidOperationException(string.Format("Property {0} not found.", OtherProperty));
            }

            // Null reaches the range check before the other property is read.
            if (value == null)
            {
                return base.IsValid(null, validationContext);
            }

            var otherPropertyValue = otherProperty.GetValue(validationContext.ObjectInstance, null);
            // object.Equals: both null counts as a match, and boxed values must share a type to
            // match.
            var condition = Equals(otherPropertyValue, Condition);
            if (condition)
            {
                // Example: bounds 1 to 10 with Condition 2; when the other property is 2, the
                // value 15 fails here.
                return base.IsValid(value, validationContext);
            }

            // A value that is not a string makes stringValue null, so it takes this branch too and
            // null is passed to the range check.
            var stringValue = value as string;
            if (string.IsNullOrWhiteSpace(stringValue))
            {
                return base.IsValid(stringValue, validationContext);
            }

            return ValidationResult.Success;
        }
    }
}
