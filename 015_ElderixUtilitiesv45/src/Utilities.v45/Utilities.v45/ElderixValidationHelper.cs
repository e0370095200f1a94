/*
 * Builds ValidationResult objects and runs IValidatableObject validation. Validate and
 * CheckValidationResults throw ElderixValidationException when any result exists, while
 * TryValidate and the collection overload only hand results back. Only the model's own Validate
 * method is called here, so a model that does not implement IValidatableObject always passes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using Elderix.Utilities.Reflection;

namespace Elderix.Utilities.v45
{
    public static class ElderixValidationHelper
    {
        /// <summary>
        /// A null sequence is treated as "no errors". An empty one also returns without throwing.
        /// </summary>
        public static void CheckValidationResults(IEnumerable<ValidationResult> validationResults, params object[] ids)
        {
            if (validationResults == null)
            {
                return;
            }

            // The sequence is materialized once, so a lazy validation sequence is not run twice
            // and the exception receives a fixed array.
            var validationResultArray = validationResults.ToArray();

            if (validationResultArray.Any())
            {
                throw new ElderixValidationException(validationResultArray, ids);
            }
        }

        public static ValidationResult CreateValidationResult(string errorMessage)
        {
            return new ValidationResult(errorMessage);
        }

        /// <summary>
        /// Uses string.Format, so a format string whose placeholders do not match formatArgs throws
        /// FormatException.
        /// </summary>
        public static ValidationResult CreateValidationResult(string formatErrorMessage, params object[] formatArgs)
        {
            return new ValidationResult(string.Format(formatErrorMessage, formatArgs));
        }

        /// <summary>
        /// The member name returned by StaticReflection.GetMemberName for the lambda becomes the
        /// result's member name.
        /// </summary>
        public static ValidationResult CreateValidationResult<T>(Expression<Func<T, object>> memberExpression, string errorMessage)
        {
            return new ValidationResult(errorMessage, StaticReflection.GetMemberName(memberExpression).AsEnumerable());
        }

        public static ValidationResult CreateValidationResult<T>(Expression<Func<T, object>> memberExpression, string formatErrorMessage, params object[] formatArgs)
        {
            return new ValidationResult(string.Format(formatErrorMessage, formatArgs), StaticReflection.GetMemberName(memberExpression).AsEnumerable());
        }

        /// <summary>
        /// The prefix is joined directly to the member name with no separator. For example,
        /// "Lines[0]." plus "Amount" gives "Lines[0].Amount", so the caller supplies any dot.
        /// </summary>
        public static ValidationResult CreateValidationResult<T>(string memberPrefix, Expression<Func<T, object>> memberExpression, string formatErrorMessage, params object[] formatArgs)
        {
            return new ValidationResult(string.Format(formatErrorMessage, formatArgs), (memberPrefix + StaticReflection.GetMemberName(memberExpression)).AsEnumerable());
        }

        /// <summary>
        /// Tries to validate a model, and does not throw any exceptions
        /// </summary>
        /// <param name="model">Model to validate</param>
        /// <returns>Returns an enumerable containing any ValidationResult</returns>
        public static IEnumerable<ValidationResult> TryValidate(object model)
        {
            var validatableObject = model as IValidatableObject;

            // ValidationContext is created with no service provider and no items.
            return validatableObject == null ? Enumerable.Empty<ValidationResult>() : validatableObject.Validate(new ValidationContext(model, null, null));            
        }

        /// <summary>
        /// Validates a model, throws exceptions if any
        /// </summary>
        public static void Validate(object model, object id)
        {
            var validatableObject = model as IValidatableObject;

            if (validatableObject == null)
            {
                return;
            }

            var validationResult = validatableObject.Validate(new ValidationContext(model, null, null));

            var validationResultArray = validationResult.ToArray();

            if (validationResultArray.Any())
            {
                throw new ElderixValidationException(validationResultArray, id);
            }
        }

        /// <summary>
        /// Adds every result to the caller's collection instead of throwing, so several models can
        /// be validated into one list.
        /// </summary>
        public static void Validate(ICollection<ValidationResult> validationResults, object model, object id)
        {
            var validatableObject = model as IValidatableObject;

            if (validatableObject == null)
            {
                return;
            }

            var validationResult = validatableObject.Validate(new ValidationContext(model, null, null));

            validationResult.ForEach(validationResults.Add);
        }
    }
}
