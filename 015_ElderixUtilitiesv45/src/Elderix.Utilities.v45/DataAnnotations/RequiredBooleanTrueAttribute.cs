/*
 * Validation attribute that passes only a boxed true; false, null and any non-bool value fail.
 */
using System.ComponentModel.DataAnnotations;

namespace Elderix.Utilities.v45.DataAnnotations
{
    public class RequiredBooleanTrueAttribute : ValidationAttribute
    {
        public override bool IsValid(object value)
        {
            return value is bool && (bool)value;
        }
    }
}
