/*
 * Carries the outcome of one SQL report: a Result status and message, the report code and name,
 * rows as a System.Data DataTable with per-column formats, and display settings for collapse
 * level, fixed columns, start-collapsed state and layout. It also holds the CardCode, ContactCode,
 * user name and Database it refers to.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using System.Collections.Generic;
    using System.Data;

    using B1Outlook.Shared.Model.Shared;

    public class UniversalFunctionSqlReportResponse : B1Data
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
        /// Held by reference; nothing here copies the table, so later changes to it show through.
        /// </summary>
        public DataTable Data { get; set; }

        public List<SqlColumnFormat> ColumnFormat { get; set; }

        public int CollapsLevel { get; set; }

        public int FixedColumnCount { get; set; }

        public bool StartCollapsed { get; set; }

        public string SqlReportForOutlookId { get; set; }

        public string Layout { get; set; }

        /// <summary>
        /// Takes fifteen positional arguments in an order unlike the property order: result and
        /// resultMessage follow columnFormat. collapsLevel and fixedColumnCount are adjacent ints
        /// and most others are strings, so a swap compiles; named arguments guard against it.
        /// </summary>
        public UniversalFunctionSqlReportResponse(string database, string reportCode, string reportName, DataTable data, List<SqlColumnFormat> columnFormat, UniversalFunctionSqlReportDataResult result, string resultMessage, string cardCode, int contactCode, string sapUsername, int collapsLevel, int fixedColumnCount, bool startCollapsed, string sqlReportForOutlookId, string layout)
        {
            this.Database = database;
            this.ReportCode = reportCode;
            this.ReportName = reportName;
            this.Data = data;
            this.ColumnFormat = columnFormat;
            this.Result = result;
            this.ResultMessage = resultMessage;
            this.CardCode = cardCode;
            this.ContactCode = contactCode;
            this.SapUsername = sapUsername;
            this.CollapsLevel = collapsLevel;
            this.FixedColumnCount = fixedColumnCount;
            this.StartCollapsed = startCollapsed;
            this.SqlReportForOutlookId = sqlReportForOutlookId;
            this.Layout = layout;
        }

        /// <summary>
        /// Leaves references null, ints at 0, StartCollapsed false and Result at its zero value.
        /// </summary>
        public UniversalFunctionSqlReportResponse()
        {
        }
    }
}
