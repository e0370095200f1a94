/*
 * Describes a user-defined field's definition together with a current value. ValueType tells how
 * to read the untyped Value, and Structure gives the field's display format.
 */
using Common.Model;
using System.Collections.Generic;

namespace Common.Interfaces.Model
{
    public interface IUdfEx
    {
        UdfValueType ValueType { get; set; }

        object Value { get; set; }

        int Id { get; set; }

        string Alias { get; set; }

        string Description { get; set; }

        UdfType Type { get; set; }

        UdfStructure Structure { get; set; }

        string RelatedTable { get; set; }

        UdfRelateTableType RelateTableType { get; set; }

        /// <summary>
        /// IUdf keeps valid values as a string dictionary, while this holds IValidValue entries.
        /// The related-table kind is named RelateTableType here and RelatedTableType on IUdf.
        /// </summary>
        List<IValidValue> ValidValues { get; set; }

        int EditSize { get; set; }

        bool Mandatory { get; set; }

        string DefaultValue { get; set; }

        object RelatedTableDisplayValue { get; set; }

        string ToString();
    }
}
