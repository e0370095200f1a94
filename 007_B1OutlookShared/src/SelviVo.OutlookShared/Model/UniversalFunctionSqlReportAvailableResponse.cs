/*
 * Lists the SQL reports available in one database, together with a rules set.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class UniversalFunctionSqlReportAvailableResponse
    {
        public string Database { get; set; }
        public UniversalFunctionSqlReportAvailableRulesSet RulesSet { get; set; }
        public List<UniversalFunctionSqlReportAvailableEntry> Entries { get; set; }

        /// <summary>
        /// This constructor does not chain to the parameterless one, so Entries is exactly what is
        /// passed, including null. Only the parameterless form guarantees an empty list.
        /// </summary>
        public UniversalFunctionSqlReportAvailableResponse(string database, List<UniversalFunctionSqlReportAvailableEntry> entries, UniversalFunctionSqlReportAvailableRulesSet rulesSet)
        {
            Database = database;
            Entries = entries;
            RulesSet = rulesSet;
        }

        public UniversalFunctionSqlReportAvailableResponse()
        {
            Entries = new List<UniversalFunctionSqlReportAvailableEntry>();
        }
    }
}
