/*
 * Describes a user-defined field's definition: identity, type, optional related table, allowed
 * values, size, mandatory flag and default.
 */
using Common.Model;
using System.Collections.Generic;

namespace Common.Interfaces.Model
{
    public interface IUdf
    {
        int Id { get; set; }

        string Alias { get; set; }

        string Description { get; set; }

        UdfType Type { get; set; }

        string RelatedTable { get; set; }

        UdfRelateTableType RelatedTableType { get; set; }

        /// <summary>
        /// Valid values map string to string here, while IUdfEx holds IValidValue entries with
        /// untyped members.
        /// </summary>
        Dictionary<string, string> ValidValues { get; set; }

        int EditSize { get; set; }

        bool IsMandatory { get; set; }

        string DefaultValue { get; set; }

        string ToString();
    }
}
