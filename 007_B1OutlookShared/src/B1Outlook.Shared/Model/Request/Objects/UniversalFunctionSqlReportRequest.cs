/*
 * Names one report by code, together with the partner and contact it concerns, a user name and a
 * report id in one database, plus a permission map keyed by int.
 */
using System.Collections.Generic;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class UniversalFunctionSqlReportRequest {
        public string Database { get; set; }
        public string ReportCode { get; set; }
        public string CardCode { get; set; }
        public int ContactCode { get; set; }
        public string SapUsername { get; set; }
        public string SqlReportForOutlookId { get; set; }
        public Dictionary<int, bool> Permissions { get; set; }

        /// <summary>
        /// Stores the seven arguments unchanged. ContactCode is a plain int that cannot be null,
        /// and it is zero after the parameterless constructor. The permission dictionary is shared
        /// with the caller, not copied.
        /// </summary>
        public UniversalFunctionSqlReportRequest(string database, string reportCode, string cardCode, int contactCode, string sapUsername, string sqlReportForOutlookId, Dictionary<int, bool> permissions)
        {
            Database = database;
            ReportCode = reportCode;
            CardCode = cardCode;
            ContactCode = contactCode;
            SapUsername = sapUsername;
            SqlReportForOutlookId = sqlReportForOutlookId;
            Permissions = permissions;
        }

        public UniversalFunctionSqlReportRequest() {}
    }
}
