/*
 * Asks one database to run a SQL report, identified by a report code and a report id. It is run in
 * the context of a card code, a contact code and a user name, along with the same integer-to-flag
 * permission map. The parameterless constructor sets the UniversalFunctionSqlReportRequest tag,
 * and the full constructor chains to it.
 */
using System.Collections.Generic;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class UniversalFunctionSqlReportRequest : ISingleDatabaseRequest
    {
        public TransferDataType TransferType { get; set; }

        #region IDatabaseRequest Members

        public string DatabaseToWorkWith { get; set; }

        #endregion

        public string ReportCode { get; set; }

        public string CardCode { get; set; }

        public int ContactCode { get; set; }

        public string SapUsername { get; set; }

        public string SqlReportForOutlookId { get; set; }

        public Dictionary<int, bool> Permissions { get; set; }

        public UniversalFunctionSqlReportRequest(string database, string reportCode, string cardCode, int contactCode, string sapUsername, string sqlReportForOutlookId, Dictionary<int, bool> permissions) : this()
        {
            DatabaseToWorkWith = database;
            ReportCode = reportCode;
            CardCode = cardCode;
            ContactCode = contactCode;
            SapUsername = sapUsername;
            SqlReportForOutlookId = sqlReportForOutlookId;
            Permissions = permissions;
        }

        public UniversalFunctionSqlReportRequest()
        {
            TransferType = TransferDataType.UniversalFunctionSqlReportRequest;
        }
    }
}
