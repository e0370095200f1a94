/*
 * Range validation with two sets of bounds chosen by another property. When that property equals
 * Condition, the bounds given to RangeAttribute apply; otherwise a fresh RangeAttribute is built
 * from the else bounds and checked. The three constructors match RangeAttribute's double, int and
 * type-with-strings overloads. Each records which one ran, so the else branch can rebuild the same
 * kind.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Elderix.Utilities.v45.DataAnnotations
{
    [Obsolete]
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter
        , AllowMultiple = true)]
    public class RangeIfThenElseAttribute : RangeAttribute
    {
        /// <summary>
        /// Else bounds are stored boxed; their runtime type is double, int or string according to
        /// the constructor, and the unboxing casts below must match it.
        /// </summary>
        private readonly object _maximumElse;
        private readonly object _minimumElse;
        /// <summary>
        /// Set by every constructor; selects the RangeAttribute overload and the cast used for the
        /// else bounds.
        /// </summary>
        private readonly TheType _theType;
        /// <summary>
        /// Only the string-bounds constructor sets this; it stays null otherwise and is read only
        /// in the String case.
        /// </summary>
        private readonly Type _type;

        public RangeIfThenElseAttribute(string otherProperty, object condition, double minimum, double maximum,
            double minimumElse, double maximumElse)
            : base(minimum, maximum)
        {
            _theType = TheType.Double;
            OtherProperty = otherProperty;
            Condition = condition;
            _minimumElse = minimumElse;
            _maximumElse = maximumElse;
        }

        public RangeIfThenElseAttribute(string otherProperty, object condition, int minimum, int maximum,
            int minimumElse, int maximumElse)
            : base(minimum, maximum)
        {
            _theType = TheType.Int32;
            OtherProperty = otherProperty;
            Condition = condition;
            _minimumElse = minimumElse;
            _maximumElse = maximumElse;
        }

        public RangeIfThenElseAttribute(string otherProperty, object condition, Type type, string minimum,
            string maximum, string minimumElse, string maximumElse)
            : base(type, minimum, maximum)
        {
            _theType = TheType.String;
            OtherProperty = otherProperty;
            Condition = condition;
            _minimumElse = minimumElse;
            _maximumElse = maximumElse;
            _type = type;
        }

        protected object Condition { get; }
        protected string OtherProperty { get; }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var otherProperty = validationContext.ObjectInstance.GetType().GetProperty(OtherProperty);
            if (otherProperty == null)
            {
                throw new InvalidOperationException(string.Format("Property {0} not found.", OtherProperty));
            }

            // Null always defers to the base check, whatever the other property holds.
            if (value == null)
            {
                return base.IsValid(null, validationContext);
            }

            var otherPropertyValue = otherProperty.GetValue(validationContext.ObjectInstance, null);
            var condition = Equals(otherPropertyValue, Condition);
            if (condition)
            {
                return base.IsValid(value, validationContext);
            }

            // Example: bounds 1 to 10, else bounds 0 to 5, Condition true. When the other property
            // is false, the value 7 is checked against 0 to 5 and fails; when it is true, 7 passes
            // the 1 to 10 check.
            RangeAttribute rangeAttribute;
            switch (_theType)
            {
                case TheType.Double:
                    rangeAttribute = new RangeAttribute((double)_minimumElse, (double)_maximumElse);
                    break;
                case TheType.Int32:
                    rangeAttribute = new RangeAttribute((int)_minimumElse, (int)_maximumElse);
                    break;
                case TheType.String:
                    rangeAttribute = new RangeAttribute(_type, (string)_minimumElse, (string)_maximumElse);
                    break;
                default:
                    // Reached only if TheType gains a member without a case here.
                    throw new ArgumentOutOfRangeException();
            }

            // The else check calls IsValid(object) on the new attribute. On failure it returns a
            // fixed literal text rather than this attribute's formatted error message.
            return rangeAttribute.IsValid(value)
                ? ValidationResult.Success
                : new ValidationResult("xxx");
        }

        private enum TheType
        {
            Double,
            Int32,
            String
        }
    }
}
