/*
 * Sends a database name, a rules set and a permission map keyed by int, as one report-availability
 * request.
 */
using System.Collections.Generic;
using B1Outlook.Shared.Model.Shared;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class UniversalFunctionSqlReportAvailableRequest {
        public string Database { get; set; }
        public UniversalFunctionSqlReportAvailableRulesSet RulesSet { get; set; }
        /// <summary>
        /// Stored by reference, so entries the caller adds after construction also appear here.
        /// </summary>
        public Dictionary<int, bool> Permissions { get; set; }

        // Constructors

        public UniversalFunctionSqlReportAvailableRequest(string database, UniversalFunctionSqlReportAvailableRulesSet rulesSet, Dictionary<int, bool> permissions)
        {
            // Assigns the three arguments without checks; any of them may be null.
            Database = database;
            RulesSet = rulesSet;
            Permissions = permissions;
        }

        public UniversalFunctionSqlReportAvailableRequest() { }
    }
}
