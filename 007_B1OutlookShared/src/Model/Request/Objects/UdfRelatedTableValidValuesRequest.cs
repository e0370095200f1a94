/*
 * Identifies a related table by name and type in one database, for a request of its valid values.
 */
using B1Outlook.Shared.Model.Shared;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class UdfRelatedTableValidValuesRequest {
        public string Database { get; set; }
        public string RelatedTable { get; set; }
        public UdfRelateTableType RelateTableType { get; set; }

        /// <summary>
        /// Stores the three arguments unchanged; RelateTableType is an enum and keeps its default
        /// after the parameterless constructor.
        /// </summary>
        public UdfRelatedTableValidValuesRequest(string database, string relatedTable, UdfRelateTableType relateTableType)
        {
            Database = database;
            RelatedTable = relatedTable;
            RelateTableType = relateTableType;
        }

        public UdfRelatedTableValidValuesRequest() {}
    }
}
