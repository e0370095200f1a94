/*
 * Asks one database for the valid values of a field's related table.
 */
using Common.Model;

namespace Common.Interfaces.Model
{
    public interface IUdfRelatedTableValidValuesRequest : ISingleDatabaseRequest
    {
        string RelatedTable { get; set; }

        UdfRelateTableType RelateTableType { get; set; }
    }
}
