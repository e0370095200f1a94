/*
 * Identifies one sales opportunity by integer primary key in a named database. The chained
 * parameterless constructor sets TransferType to GetSalesOpportunity, so both construction paths
 * carry it.
 */
using Common.Interfaces.Model;

namespace Common.Model {
    public class ExistingSalesOpportunityRequest : ISingleDatabaseRequest {
        public TransferDataType TransferType { get; set; }
        public string DatabaseToWorkWith { get; set; }
        public int PrimaryKey { get; set; }

        public ExistingSalesOpportunityRequest(string database, int primaryKey) : this() {
            DatabaseToWorkWith = database;
            PrimaryKey = primaryKey;
        }

        public ExistingSalesOpportunityRequest() {
            TransferType = TransferDataType.GetSalesOpportunity;
        }
    }
}
