/*
 * Describes a user-defined field: its alias, type, valid values, size, default and related table.
 * GetAsEmptyUdfExWithDefaultValue turns this description into a UdfEx. It copies each ValidValues
 * pair into a ValidValue, forces the structure to SetByEmployee, and parses DefaultValue into
 * Value according to UdfValueType. UdfValueType and UdfStructure can only be set by the full
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Common.Interfaces.Model;

namespace Common.Model
{
    // ReSharper disable once ClassWithVirtualMembersNeverInherited.Global
    // ReSharper disable once TooManyDeclarations
    public class Udf : IUdf
    {
        public int Id { get; set; }
        public string Alias { get; set; }
        public string Description { get; set; }
        public UdfType Type { get; set; }
        public string RelatedTable { get; set; }
        public UdfRelateTableType RelatedTableType { get; set; }
        public Dictionary<string, string> ValidValues { get; set; }
        public int EditSize { get; set; }
        public bool IsMandatory { get; set; }
        public string DefaultValue { get; set; }

        /// <summary>
        /// This is get-only, so an instance made with the parameterless constructor keeps the
        /// enum's default value.
        /// </summary>
        public UdfValueType UdfValueType { get; }

        public UdfStructure UdfStructure { get; }

        public Udf()
        {
        }

        // ReSharper disable once TooManyDependencies
        public Udf(int id, string alias, string description, UdfType type, string relatedTable, UdfRelateTableType relatedTableType, Dictionary<string, string> validValues, int editSize, bool isMandatory, string defaultvalue, UdfValueType udfValueType, UdfStructure udfStructure)
        {
            Alias = alias;
            Description = description;
            Id = id;
            Type = type;
            RelatedTable = relatedTable;
            RelatedTableType = relatedTableType;
            ValidValues = validValues;
            EditSize = editSize;
            IsMandatory = isMandatory;
            DefaultValue = defaultvalue;

            UdfValueType = udfValueType;
            UdfStructure = udfStructure;
        }

        // ReSharper disable once ClassWithVirtualMembersNeverInherited.Global
        public override string ToString()
        {
            // With Description "Region" and Alias "Area", this gives "Region (U_Area)".
            return string.Format("{0} (U_{1})", Description, Alias);
        }

        // ReSharper disable once ClassWithVirtualMembersNeverInherited.Global
        public IUdfEx GetAsEmptyUdfExWithDefaultValue()
        {
            // ValidValues must not be null here, because the loop below would throw
            // NullReferenceException; it is null after the parameterless constructor unless it has
            // been set.
            var validValues = new List<IValidValue>();

            // ReSharper disable once LoopCanBeConvertedToQuery
            foreach (var validValue in ValidValues)
            {
                validValues.Add(new ValidValue(validValue.Key, validValue.Value));
            }

            // This passes the enum member UdfStructure.SetByEmployee, not this instance's
            // UdfStructure property.
            var udfEx = new UdfEx(UdfValueType, Alias, Description, Type, UdfStructure.SetByEmployee, RelatedTable, RelatedTableType, validValues, EditSize, IsMandatory, DefaultValue);

            // A null, empty or whitespace-only default leaves Value as the constructor set it.
            if (!string.IsNullOrWhiteSpace(udfEx.DefaultValue))
            {
                switch (UdfValueType)
                {
                    case UdfValueType.AsDateTime:
                        // The default must match the eight-digit yyyyMMdd pattern exactly. Any
                        // other shape throws FormatException.
                        udfEx.Value = DateTime.ParseExact(udfEx.DefaultValue, "yyyyMMdd", CultureInfo.InvariantCulture);
                        break;
                    case UdfValueType.AsInt:
                        // "12" becomes 12. A non-numeric or out-of-range string throws.
                        udfEx.Value = Convert.ToInt32(udfEx.DefaultValue, CultureInfo.InvariantCulture);
                        break;
                    case UdfValueType.AsDecimal:
                        // Invariant culture means "1.5" becomes 1.5m; a comma is read as a group
                        // separator, not a decimal point.
                        udfEx.Value = Convert.ToDecimal(udfEx.DefaultValue, CultureInfo.InvariantCulture);
                        break;
                    default:
                        // Any other value type keeps the raw default string.
                        udfEx.Value = udfEx.DefaultValue;
                        break;
                }
            }

            return udfEx;
        }
    }
}
