/*
 * Holds the report entries listed for a Database together with the rules set that goes with them.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using System.Collections.Generic;

    using B1Outlook.Shared.Model.Shared;

    public class UniversalFunctionSqlReportAvailableResponse : B1Data
    {
        public string Database { get; set; }

        public UniversalFunctionSqlReportAvailableRulesSet RulesSet { get; set; }

        public List<UniversalFunctionSqlReportAvailableEntry> Entries { get; set; }

        /// <summary>
        /// Arguments come as entries before rulesSet, unlike the property order; a null entries
        /// argument is stored as null.
        /// </summary>
        public UniversalFunctionSqlReportAvailableResponse(string database, List<UniversalFunctionSqlReportAvailableEntry> entries, UniversalFunctionSqlReportAvailableRulesSet rulesSet)
        {
            this.Database = database;
            this.Entries = entries;
            this.RulesSet = rulesSet;
        }

        public UniversalFunctionSqlReportAvailableResponse()
        {
            // Unlike the empty constructors of the other list responses here, this one starts
            // Entries as an empty list, so callers can Add at once.
            this.Entries = new List<UniversalFunctionSqlReportAvailableEntry>();
        }
        
    }
}
