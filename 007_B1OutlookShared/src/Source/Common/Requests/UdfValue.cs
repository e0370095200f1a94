/*
 * Holds one custom-field value, stored in typed slots for date, double, integer and string, plus
 * an optional display text taken from a related table. GetDisplayValue uses the Type to pick which
 * slot to show and how to format it. Where the field defines valid values, it shows the mapped
 * description instead of the raw value.
 */
using System;
using System.Globalization;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class UdfValue : IUdfValue
    {
        #region Constructors

        public UdfValue()
        {
        }

        public UdfValue(string alias, string description, UdfType type, DateTime valueAsDateTime, double valueAsDouble,
            int valueAsInteger, string valueAsString, string relatedTableDisplayValue)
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
        /// Builds a new UdfValue from the same eight fields, so changes to the copy's properties do
        /// not affect this instance.
        /// </summary>
        public IUdfValue Clone()
        {
            return new UdfValue(Alias, Description, Type, ValueAsDateTime, ValueAsDouble, ValueAsInteger, ValueAsString, RelatedTableDisplayValue);
        }

        #endregion Constructors

        #region IUdfValue Members

        public string Alias { get; set; }

        public string Description { get; set; }

        public UdfType Type { get; set; }

        public DateTime ValueAsDateTime { get; set; }

        public int ValueAsInteger { get; set; }

        public double ValueAsDouble { get; set; }

        public string ValueAsString { get; set; }

        public string RelatedTableDisplayValue { get; set; }

        /// <summary>
        /// Returns the related-table text whenever it is non-empty. Otherwise text types are mapped
        /// through relatedUdf.ValidValues and fall back to the raw string; a null relatedUdf or
        /// null ValidValues just skips the lookup.
        /// </summary>
        public string GetDisplayValue(IUdf relatedUdf)
        {
            if (!String.IsNullOrEmpty(RelatedTableDisplayValue))
            {
                return RelatedTableDisplayValue;
            }

            switch (Type)
            {
                case UdfType.AlphaNumeric:
                case UdfType.Memo:
                    if (relatedUdf != null)
                    {
                        if (relatedUdf.ValidValues != null && relatedUdf.ValidValues.ContainsKey(ValueAsString))
                        {
                            return relatedUdf.ValidValues[ValueAsString];
                        }
                    }

                    return ValueAsString;
                case UdfType.Integer:
                    // Integers are looked up by their invariant-culture text, so the value 5
                    // matches the key "5" whatever the current culture is.
                    var key = ValueAsInteger.ToString(CultureInfo.InvariantCulture);
                    if (relatedUdf != null)
                    {
                        if (relatedUdf.ValidValues != null && relatedUdf.ValidValues.ContainsKey(key))
                        {
                            return relatedUdf.ValidValues[key];
                        }
                    }

                    return key;
                case UdfType.Decimal:
                    // Decimals and dates are formatted in the current culture and are never mapped
                    // through valid values.
                    return ValueAsDouble.ToString("N");
                case UdfType.Datetime:
                    return ValueAsDateTime.ToShortDateString();
                default:
                    // Any type not listed here throws instead of returning a value.
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion
    }
}
