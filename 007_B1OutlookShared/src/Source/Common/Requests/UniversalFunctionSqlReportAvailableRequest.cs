/*
 * Asks one database whether SQL reports are available, given a rules set and a map from integer
 * ids to allow flags. The chained parameterless constructor sets the
 * UniversalFunctionSqlReportAvailableRequest tag. The map is stored as given, not copied.
 */
using System.Collections.Generic;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class UniversalFunctionSqlReportAvailableRequest : ISingleDatabaseRequest
    {
        public TransferDataType TransferType { get; set; }

        #region IDatabaseRequest Members

        public string DatabaseToWorkWith { get; set; }

        #endregion

        public UniversalFunctionSqlReportAvailableRulesSet RulesSet { get; set; }

        public Dictionary<int, bool> Permissions { get; set; }

        public UniversalFunctionSqlReportAvailableRequest(string database, UniversalFunctionSqlReportAvailableRulesSet rulesSet, Dictionary<int, bool> permissions) : this()
        {
            DatabaseToWorkWith = database;
            RulesSet = rulesSet;
            Permissions = permissions;
        }

        public UniversalFunctionSqlReportAvailableRequest()
        {
            TransferType = TransferDataType.UniversalFunctionSqlReportAvailableRequest;
        }
    }
}
