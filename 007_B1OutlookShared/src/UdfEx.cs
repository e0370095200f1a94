/*
 * Describes one user-defined field with its current value and the metadata needed to edit it:
 * type, structure, related table, valid values, size, mandatory flag and default. The value-taking
 * constructors differ only in the CLR type of the value argument, and each sets ValueType to
 * match, so ValueType tells callers how to cast the object-typed Value. A metadata-only
 * constructor builds a field definition with no Id or value. Clone makes a deep copy through a
 * JSON round trip and then puts the original Value back.
 */
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;

namespace Common.Model
{
    [Serializable]
    public class UdfEx : IUdfEx
    {
        /// <summary>
        /// An int? value marks the field as Int; a null value stays null in Value.
        /// </summary>
        public UdfEx(int id, string alias, string description, int? value, UdfType type, UdfStructure structure,
            string relatedTable, UdfRelateTableType relateTableType, List<IValidValue> validValues, int editSize, bool mandatory, string defaultValue,
            string relatedTableDisplayValue)
        {
            ValueType = UdfValueType.Int;
            Id = id;
            Alias = alias;
            Description = description;
            Value = value;
            Type = type;
            Structure = structure;
            RelatedTable = relatedTable;
            RelateTableType = relateTableType;
            ValidValues = validValues;
            EditSize = editSize;
            Mandatory = mandatory;
            DefaultValue = defaultValue;
            RelatedTableDisplayValue = relatedTableDisplayValue;
        }

        /// <summary>
        /// A DateTime value marks the field as Date and is stored boxed in Value.
        /// </summary>
        public UdfEx(int id, string alias, string description, DateTime value,
            UdfType type, UdfStructure structure, string relatedTable, UdfRelateTableType relateTableType,
            List<IValidValue> validValues, int editSize, bool mandatory, string defaultValue, string relatedTableDisplayValue)
        {
            ValueType = UdfValueType.Date;
            Id = id;
            Alias = alias;
            Description = description;
            Value = value;
            Type = type;
            Structure = structure;
            RelatedTable = relatedTable;
            RelateTableType = relateTableType;
            ValidValues = validValues;
            EditSize = editSize;
            Mandatory = mandatory;
            DefaultValue = defaultValue;
            RelatedTableDisplayValue = relatedTableDisplayValue;
        }

        /// <summary>
        /// A StringBuilder value marks the field as Memo and is turned into a string at once. Value
        /// therefore holds a string, not the builder, and later edits to the builder do not show. A
        /// null builder throws NullReferenceException.
        /// </summary>
        public UdfEx(int id, string alias, string description, StringBuilder value,
            UdfType type, UdfStructure structure, string relatedTable, UdfRelateTableType relateTableType,
            List<IValidValue> validValues, int editSize, bool mandatory, string defaultValue, string relatedTableDisplayValue)
        {
            ValueType = UdfValueType.Memo;
            Id = id;
            Alias = alias;
            Description = description;
            Value = value.ToString();
            Type = type;
            Structure = structure;
            RelatedTable = relatedTable;
            RelateTableType = relateTableType;
            ValidValues = validValues;
            EditSize = editSize;
            Mandatory = mandatory;
            DefaultValue = defaultValue;
            RelatedTableDisplayValue = relatedTableDisplayValue;
        }

        /// <summary>
        /// A string value marks the field as Alpha.
        /// </summary>
        public UdfEx(int id, string alias, string description, string value,
            UdfType type, UdfStructure structure, string relatedTable, UdfRelateTableType relateTableType,
            List<IValidValue> validValues, int editSize, bool mandatory, string defaultValue, string relatedTableDisplayValue)
        {
            ValueType = UdfValueType.Alpha;
            Id = id;
            Alias = alias;
            Description = description;
            Value = value;
            Type = type;
            Structure = structure;
            RelatedTable = relatedTable;
            RelateTableType = relateTableType;
            ValidValues = validValues;
            EditSize = editSize;
            Mandatory = mandatory;
            DefaultValue = defaultValue;
            RelatedTableDisplayValue = relatedTableDisplayValue;
        }

        /// <summary>
        /// A decimal value marks the field as Float and is stored as a boxed decimal.
        /// </summary>
        public UdfEx(int id, string alias, string description, decimal value,
            UdfType type, UdfStructure structure, string relatedTable, UdfRelateTableType relateTableType,
            List<IValidValue> validValues, int editSize, bool mandatory, string defaultValue, string relatedTableDisplayValue)
        {
            ValueType = UdfValueType.Float;
            Id = id;
            Alias = alias;
            Description = description;
            Value = value;
            Type = type;
            Structure = structure;
            RelatedTable = relatedTable;
            RelateTableType = relateTableType;
            ValidValues = validValues;
            EditSize = editSize;
            Mandatory = mandatory;
            DefaultValue = defaultValue;
            RelatedTableDisplayValue = relatedTableDisplayValue;
        }

        public UdfEx()
        {

        }

        /// <summary>
        /// Definition-only constructor: ValueType is passed in, while Id stays 0 and Value and
        /// RelatedTableDisplayValue stay null.
        /// </summary>
        public UdfEx(UdfValueType valueType, string alias, string description,
            UdfType type, UdfStructure structure, string relatedTable, UdfRelateTableType relateTableType,
            List<IValidValue> validValues, int editSize, bool mandatory, string defaultValue)
        {
            this.ValueType = valueType;
            this.Alias = alias;
            this.Description = description;
            this.Type = type;
            this.Structure = structure;
            this.RelatedTable = relatedTable;
            this.RelateTableType = relateTableType;
            this.ValidValues = validValues;
            this.EditSize = editSize;
            this.Mandatory = mandatory;
            this.DefaultValue = defaultValue;
        }

        public UdfValueType ValueType { get; set; }
        /// <summary>
        /// Holds the value as an object whose runtime type follows ValueType as the constructors
        /// set it (int?, DateTime, string or decimal), but the setter accepts any object.
        /// </summary>
        public object Value { get; set; }
        public int Id { get; set; }
        public string Alias { get; set; }
        public string Description { get; set; }
        public UdfType Type { get; set; }
        public UdfStructure Structure { get; set; }
        public string RelatedTable { get; set; }
        public UdfRelateTableType RelateTableType { get; set; }

        /// <summary>
        /// Lets Newtonsoft deserialize this interface list by creating ValidValue instances; Clone
        /// depends on it to read its own JSON back.
        /// </summary>
        [JsonConverter(typeof(ConcreteTypeConverter<IValidValue, ValidValue>))]
        public List<IValidValue> ValidValues { get; set; }
        public int EditSize { get; set; }
        public bool Mandatory { get; set; }
        public string DefaultValue { get; set; }
        /// <summary>
        /// Typed as object, so it can hold any display value; Clone copies it only through the JSON
        /// round trip.
        /// </summary>
        public object RelatedTableDisplayValue { get; set; }

        /// <summary>
        /// Visible and SortOrder are set by no constructor, so they start as false and 0 unless
        /// assigned.
        /// </summary>
        public bool Visible { get; set; }

        public int SortOrder { get; set; }

        public override string ToString()
        {
            // A null Value, Alias or Description prints as empty text, because string.Format
            // treats null arguments as empty.
            return string.Format("[UdfEx] ValueType: {0}, Alias: {1}, Value: {2}, Desc: {3}", ValueType.ToString(), Alias, Value, Description);
        }

        /// <summary>
        /// Serializing and then deserializing this instance gives a copy that shares no lists with
        /// the original. Value is then copied back by reference, because reading an object-typed
        /// property from JSON can change its type. For example, an int comes back as a long and a
        /// decimal as a double, which would no longer match ValueType.
        /// </summary>
        public IUdfEx Clone()
        {
            var clone = JsonConvert.DeserializeObject<UdfEx>(JsonConvert.SerializeObject(this));
            clone.Value = Value;
            return clone;
        }
    }
}
