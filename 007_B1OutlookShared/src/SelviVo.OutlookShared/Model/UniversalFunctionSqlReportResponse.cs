/*
 * Carries the outcome of running one SQL report for a database, card code, contact and user. It
 * holds a result code and message, the rows as a DataTable, per-column formats, and settings for
 * collapsing, fixed columns and layout.
 */
using System.Collections.Generic;
using System.Data;

namespace Common.Model
{
    public class UniversalFunctionSqlReportResponse
    {
        public UniversalFunctionSqlReportDataResult Result { get; set; }
        public string ResultMessage { get; set; }
        public string CardCode { get; set; }
        public int ContactCode { get; set; }
        public string SapUsername { get; set; }
        public string Database { get; set; }
        public string ReportCode { get; set; }
        public string ReportName { get; set; }
        /// <summary>
        /// The DataTable holds the rows together with their column schema. ColumnFormat is a
        /// separate list, and nothing here keeps it in step with the table's columns.
        /// </summary>
        public DataTable Data { get; set; }
        public List<SqlColumnFormat> ColumnFormat { get; set; }
        public int CollapsLevel { get; set; }
        public int FixedColumnCount { get; set; }
        public bool StartCollapsed { get; set; }
        public string SqlReportForOutlookId { get; set; }
        public string Layout { get; set; }

        /// <summary>
        /// Fifteen arguments are assigned by position, in an order that differs from the property
        /// order, with several strings and ints side by side, so named arguments guard against
        /// swaps. The parameterless constructor leaves everything null, zero or false.
        /// </summary>
        public UniversalFunctionSqlReportResponse(string database, 
            string reportCode,
            string reportName,
            DataTable data, 
            List<SqlColumnFormat> columnFormat,
            UniversalFunctionSqlReportDataResult result,
            string resultMessage,
            string cardCode, 
            int contactCode, 
            string sapUsername,
            int collapsLevel,
            int fixedColumnCount,
            bool startCollapsed,
            string sqlReportForOutlookId,
            string layout)
        {
            Database = database;
            ReportCode = reportCode;
            ReportName = reportName;
            Data = data;
            ColumnFormat = columnFormat;
            Result = result;
            ResultMessage = resultMessage;
            CardCode = cardCode;
            ContactCode = contactCode;
            SapUsername = sapUsername;
            CollapsLevel = collapsLevel;
            FixedColumnCount = fixedColumnCount;
            StartCollapsed = startCollapsed;
            SqlReportForOutlookId = sqlReportForOutlookId;
            Layout = layout;
        }

        public UniversalFunctionSqlReportResponse()
        {

        }
    }
}
