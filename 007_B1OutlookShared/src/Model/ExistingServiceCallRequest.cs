/*
 * Identifies one service call by integer primary key in a named database. The chained
 * parameterless constructor sets TransferType to GetServiceCall, so both construction paths carry
 * it.
 */
using Common.Interfaces.Model;

namespace Common.Model {
    public class ExistingServiceCallRequest : ISingleDatabaseRequest {
        public TransferDataType TransferType { get; set; }
        public string DatabaseToWorkWith { get; set; }
        public int PrimaryKey { get; set; }

        public ExistingServiceCallRequest(string database, int primaryKey) : this() {
            DatabaseToWorkWith = database;
            PrimaryKey = primaryKey;
        }

        public ExistingServiceCallRequest() {
            TransferType = TransferDataType.GetServiceCall;
        }
    }
}
