/*
 * ElementCountAttribute whose count check applies only while another property, looked up by name
 * on the object being validated, equals Condition; otherwise any value passes.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Elderix.Utilities.v45.DataAnnotations
{
    public class ElementCountIfAttribute : ElementCountAttribute
    {
        public ElementCountIfAttribute(string otherProperty, object condition)
        {
            OtherProperty = otherProperty;
            Condition = condition;
        }

        protected object Condition { get; }
        protected string OtherProperty { get; }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // GetProperty finds a public property by name; a missing name throws instead of
            // passing.
            var otherProperty = validationContext.ObjectInstance.GetType().GetProperty(OtherProperty);
            if (otherProperty == null)
            {
                throw new InvalidOperationException(string.Format("Property {0} not found.", OtherProperty));
            }

            if (value == null)
            {
                // object.Equals decides: a null Condition matches a null property value, while a
                // boxed int 1 does not equal a boxed long 1. On a match, the base context overload
                // runs the IsValid(object) count check.
                return Equals(otherProperty.GetValue(validationContext.ObjectInstance, null), Condition) ? base.IsValid(null, validationContext) : ValidationResult.Success;
            }

            var otherPropertyValue = otherProperty.GetValue(validationContext.ObjectInstance, null);
            return Equals(otherPropertyValue, Condition) ? base.IsValid(value, validationContext) : ValidationResult.Success;
        }
    }
}
