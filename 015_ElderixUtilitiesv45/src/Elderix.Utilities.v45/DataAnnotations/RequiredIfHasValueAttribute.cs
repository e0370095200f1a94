/*
 * RequiredAttribute that applies only when another property has a value, meaning it is non-null
 * and its ToString text is not blank. When that holds, both properties' display names are stored
 * in fields before the base check runs. FormatErrorMessage reads those fields, so IsValid must
 * have run first on the same instance.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Elderix.Utilities.v45.Properties;

namespace Elderix.Utilities.v45.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter
        , AllowMultiple = true)]
    public class RequiredIfHasValueAttribute : RequiredAttribute
    {
        public RequiredIfHasValueAttribute(string otherProperty)
        {
            ErrorMessage = UtilitiesResource._RequiredIfHasValueAttributeErrorMessage;
            OtherProperty = otherProperty;
        }

        protected string OtherProperty { get; }

        public override string FormatErrorMessage(string name)
        {
            // The name argument is ignored; {0} is this member's display name and {1} the other
            // property's, formatted without an explicit culture.
            return string.Format(ErrorMessageString, _displayName, _otherPropertyDisplayName);
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        { 
            var otherProperty = validationContext.ObjectInstance.GetType().GetProperty(OtherProperty);
            if (otherProperty == null)
            {
                throw new InvalidOperationException(string.Format("Property {0} not found.", OtherProperty));
            }
             
            var otherPropertyValue = otherProperty.GetValue(validationContext.ObjectInstance, null);
            var otherPropertyValueAsString = otherPropertyValue?.ToString();
            // ToString decides: an int 0 gives '0' and a bool false gives 'False', so both count
            // as having a value, while an empty or whitespace string does not.
            var hasValue = otherPropertyValue != null && !string.IsNullOrWhiteSpace(otherPropertyValueAsString); 
            // With AllowEmptyStrings set, a blank string value skips the rest and returns success.
            if (hasValue && AllowEmptyStrings)
            {
                var valueAsString = value as string;
                if (value != null && string.IsNullOrWhiteSpace(valueAsString))
                {
                    hasValue = false;
                }
            }
            if (!hasValue)
            {
                return ValidationResult.Success;
            }

            // Display names fall back to the raw member names when
            // DisplayAttributeHelper.GetDisplayName returns null.
            _displayName = DisplayAttributeHelper.GetDisplayName(validationContext.ObjectInstance.GetType(),
                validationContext.MemberName) ?? validationContext.MemberName;
            _otherPropertyDisplayName = DisplayAttributeHelper.GetDisplayName(validationContext.ObjectInstance.GetType(),
                OtherProperty) ?? OtherProperty;

            return base.IsValid(value, validationContext);
        }

        private string _displayName;
        private string _otherPropertyDisplayName;
    }
}
