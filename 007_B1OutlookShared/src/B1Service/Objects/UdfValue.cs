using System;
using System.Globalization;
using B1Outlook.Shared.Model.Shared;

namespace B1Outlook.Shared.Model.Response.Objects
{
    /// <summary>
    /// Holds one user-defined field value, typed by Type. Only the ValueAs... member that matches
    /// Type is read by GetDisplayValue.
    /// </summary>
    public class UdfValue
    {
        /// <summary>
        /// Gets or sets the UDFs identifier..
        /// </summary>
        public string Alias { get; set; }

        /// <summary>
        /// The description of the field.
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        public UdfType Type { get; set; }

        /// <summary>
        /// Gets or sets the value as date time.
        /// </summary>
        public DateTime ValueAsDateTime { get; set; }

        /// <summary>
        /// Gets or sets the value as integer.
        /// </summary>
        public int ValueAsInteger { get; set; }

        /// <summary>
        /// Gets or sets the value as double.
        /// </summary>
        public double ValueAsDouble { get; set; }

        /// <summary>
        /// Gets or sets the value as string.
        /// </summary>
        public string ValueAsString { get; set; }

        /// <summary>
        /// Gets or sets the display value of a related table udf.
        /// </summary>
        public string RelatedTableDisplayValue { get; set; }

        #region c'tors

        /// <summary>
        /// Initializes a new instance of the <see cref="UdfValue"/> class.
        /// </summary>
        public UdfValue()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UdfValue"/> class.
        /// </summary>
        /// <param name="alias">The UDFs identifier.</param>
        /// <param name="description">The description.</param>
        /// <param name="type">The type.</param>
        /// <param name="valueAsDateTime">The value as date time.</param>
        /// <param name="valueAsDouble">The value as double.</param>
        /// <param name="valueAsInteger">The value as integer.</param>
        /// <param name="valueAsString">The value as string.</param>
        /// <param name="relatedTableDisplayValue">The display value of a related table udf.</param>
        public UdfValue(string alias, string description, UdfType type, DateTime valueAsDateTime, double valueAsDouble, int valueAsInteger, string valueAsString, string relatedTableDisplayValue)
        {
            Alias = alias;
            Description = description;
            Type = type;
            ValueAsDateTime = valueAsDateTime;
            ValueAsDouble = valueAsDouble;
            ValueAsInteger = valueAsInteger;
            ValueAsString = valueAsString;
            RelatedTableDisplayValue = relatedTableDisplayValue;
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>A copy of this instance.</returns>
        public UdfValue Clone()
        {
            // Every member is a string, enum or value type, so this copy shares no mutable state
            // with the original.
            return new UdfValue(Alias, Description, Type, ValueAsDateTime, ValueAsDouble, ValueAsInteger, ValueAsString, RelatedTableDisplayValue);
        }

        /// <summary>
        /// Gets the display value of the UdfValue.
        /// </summary>
        /// <param name="relatedUdf">The related udf.</param>
        /// <returns>The display value.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException"></exception>
        public string GetDisplayValue(Udf relatedUdf)
        {
            // A non-empty related-table display value always takes precedence over the
            // type-specific formatting below.
            if (!string.IsNullOrEmpty(RelatedTableDisplayValue))
            {
                return RelatedTableDisplayValue;
            }
            switch (Type)
            {
                case UdfType.AlphaNumeric:
                case UdfType.Memo:
                    // When the related field defines valid values, the stored key is replaced by
                    // its description. Otherwise the raw string is returned.
                    if (relatedUdf != null && relatedUdf.ValidValues != null && relatedUdf.ValidValues.ContainsKey(ValueAsString))
                    {
                        return relatedUdf.ValidValues[ValueAsString];
                    }
                    return ValueAsString;
                case UdfType.Numeric:
                    // The integer is formatted with invariant culture so that the key lookup
                    // matches regardless of the user's culture; for example, 1234 becomes "1234".
                    var intStr = ValueAsInteger.ToString(CultureInfo.InvariantCulture);
                    if (relatedUdf != null && relatedUdf.ValidValues != null && relatedUdf.ValidValues.ContainsKey(intStr))
                    {
                        return relatedUdf.ValidValues[intStr];
                    }
                    return intStr;
                case UdfType.UnitsAndTotals:
                    // Uses the current culture with two decimals; for example, 1234.5 becomes
                    // "1,234.50" under en-US.
                    return ValueAsDouble.ToString("N");
                case UdfType.Date:
                    // Formats the date as a short date in the current culture.
                    return ValueAsDateTime.ToShortDateString();
                default:
                    // Any UdfType not listed above throws instead of returning a value.
                    throw new ArgumentOutOfRangeException();
            }
        }
        #endregion
    }
}
