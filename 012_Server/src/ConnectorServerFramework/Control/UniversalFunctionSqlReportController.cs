/*
 * Serves SQL reports stored as rows of the @BOY_41_FUNCTIONS table. GetAvailableSqlReportsCount
 * counts the rows that have both a title and a query, and caches that count per API key and
 * database in static state. GetAvailableSqlReports narrows the same rows by placeholder markers
 * for a rule set and by report-group permissions. GetSqlReportData loads one report by code, fills
 * its placeholders from the request, runs it, and returns the rows as a read-only DataTable with
 * column formats. FormatParser reads each report's format text, and SqlRow and SqlColumn carry the
 * values between reading and table building.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using B1Connector.Shared.Control;
using B1Outlook.Shared.Model.Request.Objects;
using B1Outlook.Shared.Model.Response.Objects;
using B1Outlook.Shared.Model.Shared;
using Elderix.Logging;
using Elderix.Utilities;
using Newtonsoft.Json;
using SBO;
using SBO.DataAccess;

#endregion

namespace B1Outlook.Server.Control
{
    public class UniversalFunctionSqlReportController
    {
        #region Variables

        /// <summary>
        /// Keyed by apiKey + "_" + database and holding report counts, including the zeros stored
        /// when the functions table is missing. It is read and written only inside the lock in
        /// GetAvailableSqlReportsCount.
        /// </summary>
        private static readonly Dictionary<string, int> GetAvailableSqlReportsCountCache = new Dictionary<string, int>();
        /// <summary>
        /// Time of the last count read from the database. It starts at DateTime.MinValue, so the
        /// first call clears the still-empty cache. Storing a zero for a missing table does not
        /// update it.
        /// </summary>
        private static DateTime _lastCacheDate = DateTime.MinValue;

        #endregion

        #region Public Methods

        /// <summary>
        /// The whole body runs under a lock on the cache dictionary, so concurrent callers wait,
        /// including while the count query runs. The count covers every titled row with SQL, before
        /// any marker or permission filtering, so it can be larger than the number of entries
        /// GetAvailableSqlReports returns.
        /// </summary>
        public static int GetAvailableSqlReportsCount(string apiKey, string database)
        {
            lock (GetAvailableSqlReportsCountCache)
            {
                // Expiry is all or nothing. If a count was stored at minute 0, it is served until
                // the first call after minute 5; that call empties the dictionary for every key
                // and queries again.
                if ((DateTime.Now - _lastCacheDate).TotalMinutes > 5)
                {
                    GetAvailableSqlReportsCountCache.Clear();
                }

                var cacheKey = apiKey + "_" + database;

                // Add below never meets a duplicate key, because this lookup and the later Add
                // happen under the same lock.
                if (GetAvailableSqlReportsCountCache.ContainsKey(cacheKey))
                {
                    return GetAvailableSqlReportsCountCache[cacheKey];
                }

                var universalFunctionController = new UniversalFunctionController();

                // When the functions table is absent, zero is cached, so later calls skip the
                // existence check until the next expiry clears the cache.
                if (!universalFunctionController.DoesUniversalFunctionTableExist(apiKey, database))
                {
                    GetAvailableSqlReportsCountCache.Add(cacheKey, 0);

                    return 0;
                }

                var sql = new SqlBuilder();

                if (DatabaseFactoryController.GetFactoryType(apiKey) == B1Connector.Interface.Model.FactoryType.MsSql)
                {
                    // On SQL Server, uncommitted reads let the count run without waiting on locks
                    // held by writers to the table.
                    sql.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
                }

                sql.AppendFormat("SELECT");
                sql.AppendFormat("COUNT(*)");
                sql.AppendFormat("FROM [{0}].dbo.[@BOY_41_FUNCTIONS]", database);
                // These three WHERE conditions are repeated in GetAvailableSqlReports, so both
                // methods start from the same set of rows.
                sql.AppendFormat("WHERE U_BOY_FUNC = '00000003'");
                sql.AppendFormat("AND U_BOY_SQL IS NOT NULL");
                sql.AppendFormat("AND U_BOY_TIT IS NOT NULL");

                var count = DatabaseFactoryController.GetDataLayer(apiKey).GetValueAsInteger(sql.ToString());

                GetAvailableSqlReportsCountCache.Add(cacheKey, count);

                // Only a count read from the database resets the five-minute window.
                _lastCacheDate = DateTime.Now;

                return count;
            }
        }

        /// <summary>
        /// Returns a response with no entries when the functions table is missing. Otherwise each
        /// row is tested in turn for rule-set relevance, then for index markers, then for
        /// permission, and only rows passing all three become entries. A rule set other than
        /// Customer, Lead or Sales_Opportunity throws, but only once a row is read.
        /// </summary>
        public static UniversalFunctionSqlReportAvailableResponse GetAvailableSqlReports(string apiKey, UniversalFunctionSqlReportAvailableRequest request)
        {
            var response = new UniversalFunctionSqlReportAvailableResponse(request.Database, new List<UniversalFunctionSqlReportAvailableEntry>(), request.RulesSet);
            var universalFunctionController = new UniversalFunctionController();

            if (!universalFunctionController.DoesUniversalFunctionTableExist(apiKey, request.Database))
            {
                return response;
            }

            var sql = new SqlBuilder();

            if (DatabaseFactoryController.GetFactoryType(apiKey) == B1Connector.Interface.Model.FactoryType.MsSql)
            {
                sql.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            }

            sql.AppendFormat("SELECT");
            sql.AppendFormat("Code,");

            // The ten group flags and the layout column are selected only when the option columns
            // exist. The same check decides later, per row, whether to read them.
            if (universalFunctionController.DoesPermissionAndLayoutOptionsExist(apiKey, request.Database))
            {
                // Selects U_BOY_REPGRP1 to U_BOY_REPGRP10, whose numbers match the 1-based keys
                // looked up in request.Permissions.
                for (var i = 1; i <= 10; i++)
                {
                    sql.AppendFormat("U_BOY_REPGRP{0},", i);
                }

                sql.AppendFormat("U_BOY_GRIDORCHART,");
            }

            sql.AppendFormat("U_BOY_TIT,");
            sql.AppendFormat("U_BOY_SQL");
            sql.AppendFormat("FROM [{0}].dbo.[@BOY_41_FUNCTIONS]", request.Database);
            sql.AppendFormat("WHERE U_BOY_FUNC = '00000003'");
            sql.AppendFormat("AND U_BOY_SQL IS NOT NULL");
            sql.AppendFormat("AND U_BOY_TIT IS NOT NULL");

            using (var reader = DatabaseFactoryController.GetDataLayer(apiKey).GetRecords(new DataLayerCommand(sql.ToString())))
            {
                foreach (var row in reader.Rows)
                {
                    var isRelevant = false;
                    // The text is upper-cased once so every marker test below is case-insensitive;
                    // the markers are written in upper case. The WHERE clause has already excluded
                    // rows whose U_BOY_SQL is null.
                    var sqlReport = row.GetValueAsString("U_BOY_SQL").ToUpperInvariant();

                    switch (request.RulesSet)
                    {
                        case UniversalFunctionSqlReportAvailableRulesSet.Customer:
                        case UniversalFunctionSqlReportAvailableRulesSet.Lead: // Lead is handled as Customer, just with the CardCode set to the Lead CardCode
                            // A customer or lead report qualifies when it contains any of the five
                            // card-code markers that GetSqlReportData later replaces with
                            // request.CardCode.
                            if (sqlReport.Contains("$[$5.0.0]") || sqlReport.Contains("$[$5.0.STRING]") || sqlReport.Contains("$[OCRD.CARDCODE.0]") || sqlReport.Contains("$[OCRD.CARDCODE.STRING]") || sqlReport.Contains("$[OCRD.CARDCODE]"))
                            {
                                isRelevant = true;
                            }

                            break;

                        case UniversalFunctionSqlReportAvailableRulesSet.Sales_Opportunity:
                            // A report using a user marker is kept only if it has no "$[$" marker,
                            // and a report without one is kept only if it has no "$[" marker at
                            // all. For example, "... = $[USER]" qualifies, "$[USER] ... $[$5.0.0]"
                            // does not, and "$[OCRD.CARDCODE]" alone does not.
                            if (sqlReport.Contains("$[USER]") || sqlReport.Contains("$[USERNAME]"))
                            {
                                if (!sqlReport.Contains("$[$"))
                                {
                                    isRelevant = true;
                                }
                            }
                            else
                            {
                                if (!sqlReport.Contains("$["))
                                {
                                    isRelevant = true;
                                }
                            }
                            
                            break;
                        
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    // Fjern funktioner der indeholder noget 'Indexudtryk'
                    if (sqlReport.Contains("[%0]") || sqlReport.Contains("[%1]") || sqlReport.Contains("[%2]") || sqlReport.Contains("[%3]") || sqlReport.Contains("[%4]") || sqlReport.Contains("[%5]") || sqlReport.Contains("[%6]") || sqlReport.Contains("[%7]") || sqlReport.Contains("[%8]") || sqlReport.Contains("[%9]") || sqlReport.Contains("[%10]") || sqlReport.Contains("[%11]") || sqlReport.Contains("[%12]") || sqlReport.Contains("[%13]") || sqlReport.Contains("[%14]") || sqlReport.Contains("[%15]") || sqlReport.Contains("[%16]") || sqlReport.Contains("[%17]") || sqlReport.Contains("[%18]") || sqlReport.Contains("[%19]") || sqlReport.Contains("[%20]"))
                    {
                        // This check runs after the rule-set switch and overrides it. A report
                        // that matched a card-code marker but also contains one of [%0] to [%20]
                        // is dropped.
                        isRelevant = false;
                    }

                    var hasPermission = true;

                    // isRelevant is tested first, so rows that are already dropped skip the
                    // permission lookup.
                    if (isRelevant && universalFunctionController.DoesPermissionAndLayoutOptionsExist(apiKey, request.Database))
                    {
                        hasPermission = false;

                        // The loop stops at the first grant. For example, REPGRP3 set with
                        // Permissions {3: true} grants access, while {3: false} or a missing key 3
                        // leaves hasPermission false. When the group columns do not exist, access
                        // stays granted.
                        for (var i = 1; i <= 10 && !hasPermission; i++)
                        {
                            if (row.GetValueAsBoolean($"U_BOY_REPGRP{i}") && request.Permissions.ContainsKey(i) && request.Permissions[i])
                            {
                                hasPermission = true;
                            }
                        }
                    }

                    if (isRelevant && hasPermission)
                    {
                        var code = row.GetValueAsString("Code");
                        var caption = row.GetValueAsString("U_BOY_TIT");

                        var layoutType = UniversalFunctionSqlReportLayoutType.Grid;

                        if (universalFunctionController.DoesPermissionAndLayoutOptionsExist(apiKey, request.Database))
                        {
                            // The stored integer is cast straight to the layout enum. Without the
                            // option columns, every entry is Grid.
                            layoutType = (UniversalFunctionSqlReportLayoutType) row.GetValueAsInteger("U_BOY_GRIDORCHART");
                        }

                        response.Entries.Add(new UniversalFunctionSqlReportAvailableEntry(code, caption, layoutType));
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Loads one report row by Code, checks group permission, substitutes placeholders, runs
        /// the SQL and builds the table. Once the row is read, outcomes come back as a response
        /// code with an empty DataTable instead of an exception: NoPermission,
        /// ReportCodeDoesNotExists, ExceptionDuringExecution for the query, SqlReturnsToMuchData
        /// for oversized output, and Error for anything else. Failures in the first row read are
        /// not caught.
        /// </summary>
        public static UniversalFunctionSqlReportResponse GetSqlReportData(string apiKey, UniversalFunctionSqlReportRequest request)
        {
            var universalFunctionController = new UniversalFunctionController();
            var sql = new SqlBuilder();
            var databaseType = DatabaseFactoryController.GetFactoryType(apiKey);

            if (databaseType == B1Connector.Interface.Model.FactoryType.MsSql)
            {
                sql.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            }

            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);

            sql.AppendFormat("SELECT");
            sql.AppendFormat("U_BOY_TIT,");

            if (universalFunctionController.DoesPermissionAndLayoutOptionsExist(apiKey, request.Database))
            {
                for (var i = 1; i <= 10; i++)
                {
                    sql.AppendFormat($"U_BOY_REPGRP{i},");
                }

                sql.AppendFormat("U_BOY_SQL_LAYOUT,");
            }

            sql.AppendFormat("U_BOY_SQL,");
            sql.AppendFormat("U_BOY_FOREX,");
            sql.AppendFormat("U_BOY_CL,");
            sql.AppendFormat("U_BOY_SCL,");
            sql.AppendFormat("U_BOY_FIXCOLCNT");
            // Any "]" in the database name is doubled so the name stays inside the bracketed
            // identifier. The report code is passed as the @Code parameter.
            sql.AppendFormat("FROM [{0}].dbo.[@BOY_41_FUNCTIONS] WHERE Code = @Code", request.Database?.Replace("]", "]]"));

            var dataLayerCommand = new DataLayerCommand(sql.ToString());
            dataLayerCommand.AddParameter("@Code", request.ReportCode);

            string title;
            string formatInfo;
            string sqlReport;
            // The early NoPermission and not-found responses pass these defaults, because they
            // return before the stored options are read: empty layout, colour level 0, scrollable
            // columns, one fixed column.
            string sqlLayout = "";

            int colorLevel = 0;
            bool scrollableColumns = true;
            int fixedColumnCount = 1;

            using (var dataLayerRecord = dataLayer.GetRecord(dataLayerCommand))
            {
                // With no matching Code the method returns ReportCodeDoesNotExists, so after this
                // block title, formatInfo and sqlReport are always assigned.
                if (dataLayerRecord.HasRow)
                {
                    var hasPermission = true;

                    if (universalFunctionController.DoesPermissionAndLayoutOptionsExist(apiKey, request.Database))
                    {
                        hasPermission = false;

                        // Uses the same at-least-one-group rule as GetAvailableSqlReports, so a
                        // report listed there also passes here for the same permissions.
                        for (var i = 1; i <= 10 && !hasPermission; i++)
                        {
                            if (dataLayerRecord.GetValueAsBoolean($"U_BOY_REPGRP{i}") && request.Permissions.ContainsKey(i) && request.Permissions[i])
                            {
                                hasPermission = true;
                            }
                        }
                    }

                    if (!hasPermission)
                    {
                        return new UniversalFunctionSqlReportResponse(request.Database, request.ReportCode, "", new DataTable(), null, UniversalFunctionSqlReportDataResult.NoPermission, "No permission to run this report", request.CardCode, request.ContactCode, request.SapUsername, colorLevel, fixedColumnCount, scrollableColumns, request.SqlReportForOutlookId, "");
                    }

                    if (universalFunctionController.DoesPermissionAndLayoutOptionsExist(apiKey, request.Database))
                    {
                        sqlLayout = dataLayerRecord.GetValueAsString("U_BOY_SQL_LAYOUT");
                    }

                    formatInfo = dataLayerRecord.GetValueAsString("U_BOY_FOREX");

                    colorLevel = dataLayerRecord.GetValueAsInteger("U_BOY_CL");
                    scrollableColumns = dataLayerRecord.GetValueAsBoolean("U_BOY_SCL");
                    fixedColumnCount = dataLayerRecord.GetValueAsInteger("U_BOY_FIXCOLCNT");
                    title = dataLayerRecord.GetValueAsString("U_BOY_TIT");
                    sqlReport = dataLayerRecord.GetValueAsString("U_BOY_SQL");
                }
                else
                {
                    return new UniversalFunctionSqlReportResponse(request.Database, request.ReportCode, "", new DataTable(), null, UniversalFunctionSqlReportDataResult.ReportCodeDoesNotExists, "Report code was not found", request.CardCode, request.ContactCode, request.SapUsername, colorLevel, fixedColumnCount, scrollableColumns, request.SqlReportForOutlookId, "");
                }
            }

            // The catch below can use title because every path that reaches this try has read the
            // row.
            try
            {
                var fullSql = new SqlBuilder();

                // RUN SQL TO GET DATA AND COLUMN FORMAT

                if (databaseType == B1Connector.Interface.Model.FactoryType.MsSql)
                {
                    // Prefixing the report with USE on SQL Server, or SET SCHEMA otherwise, makes
                    // unqualified names in the report resolve in the requested database.
                    sqlReport = $"USE \"{request.Database}\" " + Environment.NewLine + sqlReport;
                }
                else
                {
                    sqlReport = $"SET SCHEMA {request.Database}" + Environment.NewLine + sqlReport;
                }

                // Card-code markers become a quoted literal, with single quotes doubled by
                // EscapeSqlLiteral and matched regardless of case. For example, a CardCode of C'01
                // turns $[OCRD.CardCode] into 'C''01', and a null CardCode yields ''.
                sqlReport = Regex.Replace(sqlReport, @"\$\[\$5.0.0\]", $"'{EscapeSqlLiteral(request.CardCode)}'", RegexOptions.IgnoreCase);
                sqlReport = Regex.Replace(sqlReport, @"\$\[\$5.0.STRING\]", $"'{EscapeSqlLiteral(request.CardCode)}'", RegexOptions.IgnoreCase);
                sqlReport = Regex.Replace(sqlReport, @"\$\[OCRD.CardCode.0\]", $"'{EscapeSqlLiteral(request.CardCode)}'", RegexOptions.IgnoreCase);
                sqlReport = Regex.Replace(sqlReport, @"\$\[OCRD.CardCode.STRING\]", $"'{EscapeSqlLiteral(request.CardCode)}'", RegexOptions.IgnoreCase);
                sqlReport = Regex.Replace(sqlReport, @"\$\[OCRD.CardCode\]", $"'{EscapeSqlLiteral(request.CardCode)}'", RegexOptions.IgnoreCase);

                sqlReport = Regex.Replace(sqlReport, @"\$\[USERNAME\]", $"'{EscapeSqlLiteral(request.SapUsername)}'", RegexOptions.IgnoreCase);

                // Looks up the internal key for the SAP user code. When no user matches, $[USER]
                // becomes 0.
                var userCommand = new DataLayerCommand($"SELECT INTERNAL_K FROM [{request.Database}].dbo.OUSR WHERE USER_CODE = @UserCode");
                userCommand.AddParameter("@UserCode", request.SapUsername);

                var userInternalKey = 0;

                using (var userRecord = dataLayer.GetRecord(userCommand))
                {
                    if (userRecord.HasRow)
                    {
                        userInternalKey = userRecord.GetValueAsInteger("INTERNAL_K");
                    }
                }

                // The pattern needs "]" right after USER, so it cannot touch any $[USERNAME] left
                // in the text. The invariant culture keeps the number free of group separators.
                sqlReport = Regex.Replace(sqlReport, @"\$\[USER\]", userInternalKey.ToString(CultureInfo.InvariantCulture), RegexOptions.IgnoreCase);

                fullSql.AppendFormat(sqlReport);

                var data = new List<SqlRow>();
                // Maps each 1-based column number to the column name and data-layer type. It is
                // filled only while reading the first row, so a query returning no rows yields no
                // columns and an empty table.
                var columnInfo = new Dictionary<int, KeyValuePair<string, DataLayerColumnType>>();

                try
                {
                    using (var reader = dataLayer.GetRecords(fullSql.ToString(), QueryParsingOptions.ParsingEntireSqlStatement))
                    {
                        var columns = reader.ColumnCount;

                        foreach (var row in reader.Rows)
                        {
                            var sqlColumns = new SqlColumn[columns];

                            for (var i = 0; i < columns; i++)
                            {
                                var columnType = row.GetColumnType(i);

                                // Filled during the first row only; after that, its count equals
                                // columns and this step is skipped. Keys are i + 1 to line up with
                                // the 1-based column numbers in the format text.
                                if (columnInfo.Count < columns)
                                {
                                    var columnName = row.GetColumnName(i);

                                    columnInfo.Add(i + 1, new KeyValuePair<string, DataLayerColumnType>(columnName, columnType));
                                }

                                object value;

                                // Each value is read by the type reported for its column. Any
                                // other type throws, and the catch below returns it as
                                // ExceptionDuringExecution.
                                switch (columnType)
                                {
                                    case DataLayerColumnType.Text:
                                        value = row.GetValueAsString(i);

                                        break;

                                    case DataLayerColumnType.Integer:
                                        value = row.GetValueAsInteger(i);

                                        break;

                                    case DataLayerColumnType.Decimal:
                                        value = row.GetValueAsDouble(i);

                                        break;

                                    case DataLayerColumnType.DateTime:
                                        value = row.GetValueAsDateTime(i);

                                        break;

                                    default:
                                        throw new ArgumentOutOfRangeException();
                                }


                                sqlColumns[i] = new SqlColumn(value);
                            }

                            var sqlRow = new SqlRow(sqlColumns);

                            data.Add(sqlRow);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The log entry holds the full substituted SQL and the exception. The response
                    // keeps the title and stored options but has no data.
                    Log.WriteDefaultLogEntry("Could not execute SQL:" + fullSql + " |  EX: " + ex);

                    return new UniversalFunctionSqlReportResponse(request.Database, request.ReportCode, title, new DataTable(), null, UniversalFunctionSqlReportDataResult.ExceptionDuringExecution, ex.Message, request.CardCode, request.ContactCode, request.SapUsername, colorLevel, fixedColumnCount, scrollableColumns, request.SqlReportForOutlookId, "");
                }

                // PARSE COLUMN FORMAT

                var formatEntries = FormatParser.GetEntriesFromFormat(formatInfo);
                var columnFormat = new List<SqlColumnFormat>();

                foreach (var pair in columnInfo)
                {
                    var type = pair.Value.Value;

                    // If the format text names a column twice, the first entry wins. A column with
                    // no entry keeps its SQL name, has no sum and an empty golden-arrow type.
                    var entry = formatEntries.FirstOrDefault(x => x.ColumnNo == pair.Key);

                    string caption;
                    bool sum;
                    string grAType;

                    if (entry != null)
                    {
                        // An empty CAP: caption falls back to the SQL column name.
                        caption = !string.IsNullOrEmpty(entry.Caption) ? entry.Caption : pair.Value.Key;
                        sum = entry.Sum;
                        grAType = entry.GoldenArrowType;
                    }
                    else
                    {
                        caption = pair.Value.Key;
                        sum = false;
                        grAType = string.Empty;
                    }

                    // The data-layer type's integer is reused as the SqlColumnFormatType value. A
                    // number outside the four cases handled below makes the switch throw, and the
                    // outer catch returns that as Error.
                    columnFormat.Add(new SqlColumnFormat(pair.Value.Key, caption, (SqlColumnFormatType) Convert.ToInt32(type), sum, grAType));
                }

                // CREATE DATATABLE USED FOR BINDING COLUMN DATA

                var dataTable = new DataTable("Data");
                // Collects every name chosen so far, so that repeated SQL column names still make
                // distinct DataTable columns.
                var usedColumnNames = new List<string>();

                foreach (var format in columnFormat)
                {
                    Type colType;

                    switch (format.Type)
                    {
                        case SqlColumnFormatType.Text:
                            colType = typeof(string);

                            break;

                        case SqlColumnFormatType.Integer:
                            colType = typeof(int);

                            break;

                        case SqlColumnFormatType.Decimal:
                            colType = typeof(decimal);

                            break;

                        case SqlColumnFormatType.DateAndTime:
                            colType = typeof(DateTime);

                            break;

                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    // For example, three columns named Amount become Amount, Amount1 and Amount2.
                    var columnName = EnsureColumnNameUniqueness(usedColumnNames, format.ColName);

                    dataTable.Columns.Add(columnName, colType).ReadOnly = true;
                }

                foreach (var row in data)
                {
                    // Values come in reader column order, which is also the order the columns were
                    // added, so each value lands in its own column.
                    var items = row.Columns.Select(sqlColumn => sqlColumn.Value).ToList();

                    dataTable.Rows.Add(items.ToArray());
                }

                var result = new UniversalFunctionSqlReportResponse(request.Database, request.ReportCode, title, dataTable, columnFormat, UniversalFunctionSqlReportDataResult.Success, "", request.CardCode, request.ContactCode, request.SapUsername, colorLevel, fixedColumnCount, scrollableColumns, request.SqlReportForOutlookId, sqlLayout);

                // Size is counted in characters of the JSON for the whole result. Above 1,000,000,
                // the data is dropped and SqlReturnsToMuchData is returned with the title and
                // options kept.
                var serverToClientResponseSize = JsonConvert.SerializeObject(result).Length;

                if (serverToClientResponseSize > 1000000)
                {
                    return new UniversalFunctionSqlReportResponse(request.Database, request.ReportCode, title, new DataTable(), null, UniversalFunctionSqlReportDataResult.SqlReturnsToMuchData, "SQL Report can max return up to 1 million chars for CRM for Outlook", request.CardCode, request.ContactCode, request.SapUsername, colorLevel, fixedColumnCount, scrollableColumns, request.SqlReportForOutlookId, "");
                }

                return result;
            }
            catch (Exception ex)
            {
                // Catches failures after execution, such as format parsing, unknown column types
                // or row conversion, and returns them as Error with the exception message.
                return new UniversalFunctionSqlReportResponse(request.Database, request.ReportCode, title, new DataTable(), null, UniversalFunctionSqlReportDataResult.Error, ex.Message, request.CardCode, request.ContactCode, request.SapUsername, colorLevel, fixedColumnCount, scrollableColumns, request.SqlReportForOutlookId, "");
            }
        }

        /// <summary>
        /// Tries the name itself, then the name with 1, 2 and so on appended, until it finds one
        /// that is unused, and records the choice. For example, with {Qty, Qty1} already used, Qty
        /// becomes Qty2; the suffixed form is checked against every used name, including real
        /// columns.
        /// </summary>
        private static string EnsureColumnNameUniqueness(List<string> usedColumnNames, string colName)
        {
            var i = 1;
            var tempColName = colName;

            while (usedColumnNames.Contains(tempColName))
            {
                tempColName = colName + i;
                i++;
            }

            usedColumnNames.Add(tempColName);

            return tempColName;
        }

        /// <summary>
        /// Doubles each single quote for use inside a quoted SQL literal, and returns null for
        /// null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }

        #endregion

        #region Classes

        public class FormatParser
        {
            #region Static Methods

            /// <summary>
            /// Entries are separated by ";" and each has the form number[mod|mod...]. For example,
            /// "1[SUM|CAP:Total];3[LB:2]" gives column 1 with a sum and the caption Total, and
            /// column 3 with GoldenArrowType "LB:" and universal function "2". A null format, an
            /// entry without "[", or a non-numeric column number throws.
            /// </summary>
            public static List<FormatEntry> GetEntriesFromFormat(string rawFormat)
            {
                var entries = new List<FormatEntry>();

                foreach (var formatString in rawFormat.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries))
                {
                    var column = formatString.Substring(0, formatString.IndexOf("["));
                    // The length takes away the digits of the number and two more characters, for
                    // "[" and a closing "]", so each entry is expected to end with "]".
                    var modifiers = formatString.Substring(formatString.IndexOf("[") + 1, formatString.Length - column.Length - 2);

                    var entry = new FormatEntry(Convert.ToInt32(column), string.Empty, string.Empty, false, false, string.Empty);

                    foreach (var rawModifier in modifiers.Split('|'))
                    {
                        var modifier = rawModifier.ToUpperInvariant();

                        // continue moves on to the next modifier, skipping the prefix checks
                        // below.
                        switch (modifier)
                        {
                            case "SUM":
                                entry.Sum = true;

                                continue;

                            case "EDIT":
                                entry.Editable = true;

                                continue;
                        }

                        if (modifier.StartsWith("LB:"))
                        {
                            entry.GoldenArrowType = "LB:";
                            // The function text comes from the upper-cased modifier, so it is
                            // upper case.
                            entry.GoldenArrowUniversalFunction = modifier.Substring(3);

                            continue;
                        }

                        if (modifier.StartsWith("CAP:"))
                        {
                            // The caption is cut from rawModifier, so it keeps its original case.
                            entry.Caption = rawModifier.Substring(4);
                        }
                        else
                        {
                            // Any other modifier becomes GoldenArrowType, even an empty one, and a
                            // later modifier overwrites an earlier one.
                            entry.GoldenArrowType = modifier;
                        }
                    }

                    entries.Add(entry);
                }

                return entries;
            }

            #endregion
        }

        /// <summary>
        /// Settings for one report column parsed from the format text. ColumnNo is 1-based,
        /// matching the keys of columnInfo.
        /// </summary>
        public class FormatEntry
        {
            #region Constructor

            public FormatEntry(int column, string goldenArrowType, string goldenArrowUniversalFunction, bool editable, bool sum, string caption)
            {
                ColumnNo = column;
                GoldenArrowType = goldenArrowType;
                GoldenArrowUniversalFunction = goldenArrowUniversalFunction;
                Editable = editable;
                Sum = sum;
                Caption = caption;
            }

            public FormatEntry()
            {
            }

            #endregion

            #region Properties

            public int ColumnNo { get; set; }

            public string GoldenArrowType { get; set; }

            public string GoldenArrowUniversalFunction { get; set; }

            public bool Editable { get; set; }

            public bool Sum { get; set; }

            public string Caption { get; set; }

            #endregion
        }

        /// <summary>
        /// Values of one result row, in reader column order.
        /// </summary>
        public class SqlRow
        {
            #region Constructor

            public SqlRow(SqlColumn[] columns)
            {
                Columns = columns;
            }

            public SqlRow()
            {
            }

            #endregion

            #region Properties

            public SqlColumn[] Columns { get; set; }

            #endregion

            #region Public Methods

            /// <summary>
            /// Renders the values as bracketed text, for example "[C001][12]".
            /// </summary>
            public override string ToString()
            {
                var builder = new StringBuilder();

                foreach (var column in Columns)
                {
                    var value = column.Value.ToString();
                    builder.AppendFormat("[{0}]", value);
                }

                return builder.ToString();
            }

            #endregion
        }

        /// <summary>
        /// Holds one boxed cell value, read as a string, int, double or DateTime.
        /// </summary>
        public class SqlColumn
        {
            #region Constructor

            public SqlColumn(object value)
            {
                Value = value;
            }

            public SqlColumn()
            {
            }

            #endregion

            #region Properties

            public object Value { get; set; }

            #endregion

            #region Public Methods

            public override string ToString()
            {
                return Value.ToString();
            }

            #endregion
        }

        #endregion
    }
}
