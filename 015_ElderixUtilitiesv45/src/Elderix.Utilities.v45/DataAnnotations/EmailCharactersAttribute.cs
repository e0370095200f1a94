/*
 * Email DataTypeAttribute that rejects any string containing the ’ character, passes null, and
 * fails values that are not strings.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using Elderix.Utilities.v45.Properties;

namespace Elderix.Utilities.v45.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class EmailCharactersAttribute : DataTypeAttribute
    {
        // This Regex string checks the email address for invalid special characters, such as ’ (right single quotation mark)
        private static readonly Regex Regex = new Regex(
            @"^((?![’]).)*$",
            RegexOptions.Compiled
            | RegexOptions.IgnoreCase
            | RegexOptions.ExplicitCapture);

        /// <summary>
        /// The base is told the data type is EmailAddress; this class itself checks only the
        /// characters, not the address format.
        /// </summary>
        public EmailCharactersAttribute()
            : base(DataType.EmailAddress)
        {
            ErrorMessage = UtilitiesResource.TheEmailContainsInvalidCharacters;
        }

        public override bool IsValid(object value)
        {
            if (value == null)
            {
                return true;
            }

            var email = value as string;
            // An empty string gives a zero-length match and so fails.
            return email != null && Regex.Match(email).Length > 0;
        }
    }
}
