/*
 * Asks one database for the valid values of a related table, identified by RelatedTable together
 * with a UdfRelateTableType. The full constructor chains to the parameterless one, so TransferType
 * is UdfRelatedTableValidValues either way. The strings are stored without checks.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class UdfRelatedTableValidValuesRequest : IUdfRelatedTableValidValuesRequest
    {
        public TransferDataType TransferType { get; set; }
        public string DatabaseToWorkWith { get; set; }
        public string RelatedTable { get; set; }
        public UdfRelateTableType RelateTableType { get; set; }

        public UdfRelatedTableValidValuesRequest(string database, string relatedTable, UdfRelateTableType relateTableType)
            : this()
        {
            DatabaseToWorkWith = database;
            RelatedTable = relatedTable;
            RelateTableType = relateTableType;
        }

        public UdfRelatedTableValidValuesRequest()
        {
            TransferType = TransferDataType.UdfRelatedTableValidValues;
        }
    }
}
