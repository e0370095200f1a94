/*
 * Lists and runs stored SQL reports, which are rows of @BOY_41_FUNCTIONS with U_BOY_FUNC
 * '00000003' and non-null U_BOY_SQL. Every listing and data call first asks
 * UniversalFunctionController whether the optional report-group and layout columns exist, and only
 * selects and reads them when they do. The listing calls also check first whether the table
 * exists. GetSqlReportData loads one report by code, checks group permissions and substitutes card
 * code, user name and user id placeholders. It then runs the SQL over a fresh connection built
 * from the API key's database information and packs the rows into a DataTable plus column formats
 * parsed by FormatParser. Failures after the report row is read return result codes instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Elderix.Utilities;
using Common.Model;
using Microsoft.Practices.ServiceLocation;
using Newtonsoft.Json;
using SBO;
using SBO.DataAccess;
using SBO.DataAccess.AdoNet;
using SBO.DataAccess.Hana;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Control.Tsql;
using ServerComponent.Shared.Model;

namespace ServerComponent.Worker.Control
{

    public class UniversalFunctionSqlReportController
    {
        /// <summary>
        /// Static, so one count cache keyed by database name is shared by every instance; access is
        /// guarded by locking on the dictionary itself.
        /// </summary>
        private static readonly Dictionary<string, int> GetAvailableSqlReportsCountCache = new Dictionary<string, int>();
        /// <summary>
        /// Time of the last counted entry added. Once it is more than five minutes old, the next
        /// call empties the whole cache. Adding a 0 for a missing table does not move it.
        /// </summary>
        private static DateTime _lastCacheDate = DateTime.MinValue;
        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;

        /// <summary>
        /// Each instance builds its own UniversalFunctionController, so the existence and
        /// permission caches are per instance, unlike the static count cache.
        /// </summary>
        private readonly UniversalFunctionController _universalFunctionController;

        public UniversalFunctionSqlReportController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);

            _universalFunctionController = new UniversalFunctionController(_dataLayerInstance);
        }

        /// <summary>
        /// Returns how many reports carry SQL, cached per database until the five-minute reset. A
        /// database without the functions table is cached and returned as 0 without querying that
        /// table.
        /// </summary>
        public int GetAvailableSqlReportsCount(string database)
        {
            lock (GetAvailableSqlReportsCountCache)
            {
                if ((DateTime.Now - _lastCacheDate).TotalMinutes > 5)
                    GetAvailableSqlReportsCountCache.Clear();

                if (GetAvailableSqlReportsCountCache.ContainsKey(database))
                    return GetAvailableSqlReportsCountCache[database];

                if (!_universalFunctionController.DoesUniversalFunctionTableExist(database))
                {
                    GetAvailableSqlReportsCountCache.Add(database, 0);
                    return 0;
                }

                var sql = _sqlHelper.InitializeSqlBuilder();
                sql.AppendFormat("SELECT");
                sql.AppendFormat("COUNT(*)");
                sql.AppendFormat("FROM [{0}].dbo.[@BOY_41_FUNCTIONS]", database);
                sql.AppendFormat("WHERE U_BOY_FUNC = '{0}'", "00000003");
                sql.AppendFormat("AND U_BOY_SQL IS NOT NULL");

                var count = _dataLayerInstance.GetValueAsInteger(sql.ToString());
                GetAvailableSqlReportsCountCache.Add(database, count);
                _lastCacheDate = DateTime.Now;
                return count;
            }
        }

        /// <summary>
        /// Returns one entry per report that passes the rule set, the numbered-parameter filter and
        /// the group check. The response is created first, so a missing table yields it with an
        /// empty entry list.
        /// </summary>
        public UniversalFunctionSqlReportAvailableResponse GetAvailableSqlReports(UniversalFunctionSqlReportAvailableRequest request)
        {
            var response = new UniversalFunctionSqlReportAvailableResponse(request.DatabaseToWorkWith, new List<UniversalFunctionSqlReportAvailableEntry>(), request.RulesSet);

            if (!_universalFunctionController.DoesUniversalFunctionTableExist(request.DatabaseToWorkWith))
            {
                return response;
            }

            var sql = _sqlHelper.InitializeSqlBuilder();
            sql.AppendFormat("SELECT");
            sql.AppendFormat("Code,");
            // The ten group columns and the layout column are selected only when present. Every
            // later read of them repeats this check so no column the query did not return is
            // requested.
            if (_universalFunctionController.DoesPermissionAndLayoutOptionsExist(request.DatabaseToWorkWith))
            {
                for (var i = 1; i <= 10; i++)
                    sql.AppendFormat($"U_BOY_REPGRP{i},");

                sql.AppendFormat($"U_BOY_GRIDORCHART,");
            }
            // Falls back to Name when no title is set and keeps the U_BOY_TIT alias, so the read
            // by that name works either way.
            sql.AppendFormat($"ISNULL(U_BOY_TIT, Name) AS U_BOY_TIT,");
            sql.AppendFormat($"U_BOY_SQL");
            sql.AppendFormat("FROM [{0}].dbo.[@BOY_41_FUNCTIONS]", request.DatabaseToWorkWith?.Replace("]", "]]"));
            sql.AppendFormat("WHERE U_BOY_FUNC = '{0}'", "00000003");
            sql.AppendFormat("AND U_BOY_SQL IS NOT NULL");

            var cmd = new DataLayerCommand(sql.ToString());

            using (var reader = _dataLayerInstance.GetRecords(cmd))
            {
                foreach (var row in reader.Rows)
                {
                    var inlcude = false;

                    // Upper-cased once so the placeholder checks below ignore case; the WHERE
                    // clause already excludes null SQL.
                    var sqlText = row.GetValueAsString("U_BOY_SQL").ToUpperInvariant();

                    switch (request.RulesSet)
                    {
                        // Both rule sets accept only reports that reference the card code through
                        // one of five placeholders. For example, 'WHERE CardCode =
                        // $[OCRD.CardCode]' is included, while SQL with no placeholder is not.
                        case UniversalFunctionSqlReportAvailableRulesSet.Pure:
                        case UniversalFunctionSqlReportAvailableRulesSet.PreparedForUsingExecuteVariables:
                            if (sqlText.Contains("$[$5.0.0]") || sqlText.Contains("$[$5.0.STRING]") || sqlText.Contains("$[OCRD.CARDCODE.0]") || sqlText.Contains("$[OCRD.CARDCODE.STRING]") || sqlText.Contains("$[OCRD.CARDCODE]"))
                                inlcude = true; 
                            break;
                        // If $[USER] or $[USERNAME] is used, the SQL must contain no '$[$';
                        // otherwise it must contain no '$[' at all. For example, 'WHERE UserSign =
                        // $[USER]' passes, but 'WHERE CardCode = $[OCRD.CardCode]' fails.
                        case UniversalFunctionSqlReportAvailableRulesSet.DoesNotContainExecuteVariables:
                            if (sqlText.Contains("$[USER]") || sqlText.Contains("$[USERNAME]"))
                            {
                                if (!sqlText.Contains("$[$"))
                                   inlcude = true;
                            }
                            else
                            {
                                if (!sqlText.Contains("$["))
                                    inlcude = true;
                            }
                                break;
                        // An unlisted rule set throws ArgumentOutOfRangeException, which nothing
                        // in this method catches.
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    // Reports using numbered parameters [%0] to [%20] are dropped under every rule
                    // set. Each index needs its own check, since '[%1]' is not found inside
                    // '[%10]'.
                    if (sqlText.Contains("[%0]") || sqlText.Contains("[%1]") || sqlText.Contains("[%2]") || sqlText.Contains("[%3]") || sqlText.Contains("[%4]") || sqlText.Contains("[%5]") || sqlText.Contains("[%6]") || sqlText.Contains("[%7]") || sqlText.Contains("[%8]") || sqlText.Contains("[%9]") || sqlText.Contains("[%10]") || sqlText.Contains("[%11]") || sqlText.Contains("[%12]") || sqlText.Contains("[%13]") || sqlText.Contains("[%14]") || sqlText.Contains("[%15]") || sqlText.Contains("[%16]") || sqlText.Contains("[%17]") || sqlText.Contains("[%18]") || sqlText.Contains("[%19]") || sqlText.Contains("[%20]"))
                    {
                        inlcude = false;
                    }

                    //Permimsions
                    var hasPermission = true;
                    // A report passes if any of its ten group flags is set and the request grants
                    // that same group. For example, REPGRP3 set with Permissions[3] = true passes;
                    // Permissions[3] = false or no key 3 fails. Without the group columns every
                    // included report passes.
                    if (inlcude && _universalFunctionController.DoesPermissionAndLayoutOptionsExist(request.DatabaseToWorkWith))
                    {
                        hasPermission = false;
                        // The loop stops at the first matching group.
                        for (var i = 1; i <= 10 && !hasPermission; i++)
                        {
                            if (row.GetValueAsBoolean($"U_BOY_REPGRP{i}") &&
                                request.Permissions.ContainsKey(i) &&
                                request.Permissions[i])
                                hasPermission = true;
                        }
                    }

                    if (inlcude && hasPermission)
                    {
                        var code = row.GetValueAsString("Code");
                        var name = row.GetValueAsString("U_BOY_TIT");
                        var layoutType = UniversalFunctionSqlReportLayoutType.Grid;
                        // Without the layout column the entry stays Grid; otherwise the stored
                        // integer is cast directly to the layout enum.
                        if (_universalFunctionController.DoesPermissionAndLayoutOptionsExist(request.DatabaseToWorkWith))
                            layoutType = (UniversalFunctionSqlReportLayoutType) row.GetValueAsInteger("U_BOY_GRIDORCHART");
                        
                        response.Entries.Add(new UniversalFunctionSqlReportAvailableEntry(code, name, layoutType));
                    }
                }
            }
            return response;
        }
        
        /// <summary>
        /// Loads the report row by code, checks group permissions, fills placeholders and runs the
        /// SQL on the requested database. The API key is used only to look up the server and
        /// credentials for that run.
        /// </summary>
        public UniversalFunctionSqlReportResponse GetSqlReportData(string apiKey, UniversalFunctionSqlReportRequest request)
        {
            //Get Data
            var sql = _sqlHelper.InitializeSqlBuilder();
            sql.AppendFormat("SELECT");
            sql.AppendFormat("U_BOY_TIT,");
            if (_universalFunctionController.DoesPermissionAndLayoutOptionsExist(request.DatabaseToWorkWith))
            {
                for (var i = 1; i <= 10; i++)
                    sql.AppendFormat($"U_BOY_REPGRP{i},");


                sql.AppendFormat($"U_BOY_SQL_LAYOUT,");
            }
            sql.AppendFormat($"U_BOY_SQL,");
            sql.AppendFormat($"U_BOY_FOREX,");
            sql.AppendFormat($"U_BOY_CL,");
            sql.AppendFormat($"U_BOY_SCL,");
            sql.AppendFormat($"U_BOY_FIXCOLCNT");
            // The report code is bound as the @Code parameter, while the database name is embedded
            // with ']' doubled to stay inside its brackets.
            sql.AppendFormat("FROM [{0}].dbo.[@BOY_41_FUNCTIONS] WHERE Code = @Code", request.DatabaseToWorkWith?.Replace("]", "]]"));
            
            var cmd = new DataLayerCommand(sql.ToString());
            cmd.AddParameter("@Code", request.ReportCode);

            // These defaults go out with the not-found and no-permission responses, since nothing
            // has been read from the row yet.
            var sqlLayout = "";
            var sqlReportName = "";
            var colorLimit = 0;
            var scl = true;
            var noFixedColumns = 1;
            string format;
            string sqlString;


            using (var reader = _dataLayerInstance.GetRecord(cmd))
            {
                if (!reader.HasRow)
                {
                    return new UniversalFunctionSqlReportResponse(request.DatabaseToWorkWith, request.ReportCode, sqlReportName, new DataTable(), null, UniversalFunctionSqlReportDataResult.SqlReportNotFound, "Report code was not found", request.CardCode, request.ContactCode, request.SapUsername, colorLimit, noFixedColumns, scl, request.SqlReportForOutlookId, "");
                }

                var hasPermission = true;
                // Uses the same group rule as GetAvailableSqlReports; when the group columns are
                // missing, any caller may run the report.
                if (_universalFunctionController.DoesPermissionAndLayoutOptionsExist(request.DatabaseToWorkWith))
                {
                    hasPermission = false;
                    for (var i = 1; i <= 10 && !hasPermission; i++)
                    {
                        if (reader.GetValueAsBoolean($"U_BOY_REPGRP{i}") &&
                            request.Permissions.ContainsKey(i) &&
                            request.Permissions[i])
                            hasPermission = true;
                    }
                }

                if (!hasPermission)
                {
                    return new UniversalFunctionSqlReportResponse(request.DatabaseToWorkWith, request.ReportCode, sqlReportName, new DataTable(), null, UniversalFunctionSqlReportDataResult.SqlReportNoPermission, "No permission to run this report", request.CardCode, request.ContactCode, request.SapUsername, colorLimit, noFixedColumns, scl, request.SqlReportForOutlookId, "");
                }
                
                // The layout text is returned only in the success response; every failure response
                // passes an empty layout.
                if (_universalFunctionController.DoesPermissionAndLayoutOptionsExist(request.DatabaseToWorkWith))
                    sqlLayout = reader.GetValueAsString("U_BOY_SQL_LAYOUT");

                format = reader.GetValueAsString("U_BOY_FOREX");
                colorLimit = reader.GetValueAsInteger("U_BOY_CL");
                scl = reader.GetValueAsBoolean("U_BOY_SCL");
                noFixedColumns = reader.GetValueAsInteger("U_BOY_FIXCOLCNT");
                sqlReportName = reader.GetValueAsString("U_BOY_TIT");
                sqlString = reader.GetValueAsString("U_BOY_SQL");
            }

            //Execute Report
            try
            {
                var valueSql = _sqlHelper.InitializeSqlBuilder();
                // Wraps the card code in single quotes with inner quotes doubled, so O'Neil
                // becomes 'O''Neil'; a null card code gives ''.
                var cardCodeValue = "'" + request.CardCode?.Replace("'", "''") + "'";
                // Each of the five card-code placeholder forms is replaced, ignoring case, with
                // the same quoted value.
                sqlString = Regex.Replace(sqlString, @"\$\[\$5.0.0\]", cardCodeValue, RegexOptions.IgnoreCase);
                sqlString = Regex.Replace(sqlString, @"\$\[\$5.0.STRING\]", cardCodeValue, RegexOptions.IgnoreCase);
                sqlString = Regex.Replace(sqlString, @"\$\[OCRD.CardCode.0\]", cardCodeValue, RegexOptions.IgnoreCase);
                sqlString = Regex.Replace(sqlString, @"\$\[OCRD.CardCode.STRING\]", cardCodeValue, RegexOptions.IgnoreCase);
                sqlString = Regex.Replace(sqlString, @"\$\[OCRD.CardCode\]", cardCodeValue, RegexOptions.IgnoreCase);
                sqlString = Regex.Replace(sqlString, @"\$\[USERNAME\]", "'" + request.SapUsername?.Replace("'", "''") + "'", RegexOptions.IgnoreCase);
                // $[USER] becomes the INTERNAL_K of the OUSR row whose USER_CODE matches the user
                // name, formatted with invariant culture. This lookup runs on the injected data
                // layer outside the inner try, so a failure here ends as InternalError.
                var usercode = _dataLayerInstance.GetValueAsInteger("SELECT INTERNAL_K FROM [" + request.DatabaseToWorkWith?.Replace("]", "]]") + "].dbo.OUSR WHERE USER_CODE = N'" + StringHelper.PrepareAsSqlValue(request.SapUsername) + "'");
                sqlString = Regex.Replace(sqlString, @"\$\[USER\]", usercode.ToString(CultureInfo.InvariantCulture), RegexOptions.IgnoreCase);
                valueSql.AppendFormat(sqlString);

                var rows = new List<SqlRow>();
                var colFormats = new Dictionary<int, KeyValuePair<string, DataLayerColumnType>>();

                try
                {
                    ServerComponent.Shared.Model.DatabaseInformation databaseInformation;
                    databaseInformation = SubscriptionController.GetDatabaseInformationFromApiKey(apiKey);

                    IDataLayerInstance newDataLayerInstance;
                    // For non-HANA servers the report runs on a new ADO.NET connection string from
                    // the API key's database information, with Database set to the requested name
                    // and inner double quotes doubled. For HANA it uses a provider given the
                    // server URL, database, user name and password.
                    if (!_dataLayerInstance.Provider.IsHanaConnection)
                    {
                        newDataLayerInstance = new DataLayerInstance(new AdoNetDataLayerProvider(ConnectionController.CreateAdoConnectionString(databaseInformation) + ";Database=\"" + request.DatabaseToWorkWith?.Replace("\"", "\"\"") + "\""));
                    }
                    else
                    {
                        newDataLayerInstance = new DataLayerInstance(new HanaDataLayerProvider(new HanaDataLayerProviderConnectionInformation(databaseInformation.ServerUrl, request.DatabaseToWorkWith, databaseInformation.Username, databaseInformation.Password), new QueryOption(), null));
                    }

                    using (var valueReader = newDataLayerInstance.GetRecords(valueSql.ToString(), QueryParsingOptions.WithNoLocks))
                    {
                        var colCount = valueReader.ColumnCount;

                        foreach (var valueRow in valueReader.Rows)
                        {
                            var row = new SqlColumn[colCount];

                            for (var i = 0; i < colCount; i++)
                            {
                                var colType = valueRow.GetColumnType(i);
                                object value;

                                // Names and types are captured from the first row only, under
                                // 1-based keys (i + 1) so they line up with format column numbers.
                                // A query returning no rows leaves colFormats empty, and the table
                                // ends with no columns.
                                if (colFormats.Count < colCount)
                                {
                                    var columnName = valueRow.GetColumnName(i);
                                    colFormats.Add(i+1, new KeyValuePair<string, DataLayerColumnType>(columnName, colType));
                                }
                                // Each value is read by its reported type; any other type throws,
                                // which the catch below turns into SqlError.
                                switch (colType)
                                {
                                    case DataLayerColumnType.String:
                                        value = valueRow.GetValueAsString(i);
                                        break;
                                    case DataLayerColumnType.Integer:
                                        value = valueRow.GetValueAsInteger(i);
                                        break;
                                    case DataLayerColumnType.Double:
                                        value = valueRow.GetValueAsDouble(i);
                                        break;
                                    case DataLayerColumnType.DateTime:
                                        value = valueRow.GetValueAsDateTime(i);
                                        break;
                                    default:
                                        throw new ArgumentOutOfRangeException();
                                }

                                row[i] = new SqlColumn(value);
                            }

                            var rowData = new SqlRow(row);
                            rows.Add(rowData);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logs the substituted SQL with the exception, then returns SqlError with the
                    // exception message and an empty table.
                    ServiceLocator.Current.GetInstance<Common.Logging.ILogController>().LogMessage("Could not execute SQL:" + valueSql + " |  EX: " + ex, Common.Logging.LogEntryType.Error);
                    return new UniversalFunctionSqlReportResponse(request.DatabaseToWorkWith, request.ReportCode, sqlReportName, new DataTable(), null, UniversalFunctionSqlReportDataResult.SqlError, ex.Message, request.CardCode, request.ContactCode, request.SapUsername, colorLimit, noFixedColumns, scl, request.SqlReportForOutlookId, "");
                }
                
                //Build format
                var formats = FormatParser.GetEntriesFromFormat(format);

                //Merge both lists to get a complete picture
                var colFormat = new List<SqlColumnFormat>();
                // A format entry with the same column number supplies caption, sum flag and golden
                // arrow type. An empty caption, or no entry, falls back to the database column
                // name. Entries naming no returned column are ignored; for duplicate entries the
                // first wins.
                foreach (var colFormat1 in colFormats)
                {
                    //Default values
                    string caption;
                    bool sum;
                    string golderArrowType;

                    var dataLayerColumnType = colFormat1.Value.Value;

                    //Get value from format list
                    var cf = formats.FirstOrDefault(x => x.ColumnNo == colFormat1.Key);
                    if (cf != null)
                    {
                        caption = !string.IsNullOrEmpty(cf.Caption) ? cf.Caption : colFormat1.Value.Key;
                        sum = cf.Sum;
                        golderArrowType = cf.GoldenArrowType;
                    }
                    else
                    {
                        caption = colFormat1.Value.Key;
                        sum = false;
                        golderArrowType = string.Empty;
                    }

                    // The cast relies on SqlColumnFormatType sharing numeric values with
                    // DataLayerColumnType.
                    colFormat.Add(new SqlColumnFormat(colFormat1.Value.Key, caption, (SqlColumnFormatType) Convert.ToInt32(dataLayerColumnType), sum, golderArrowType));
                }

                //Build datatable with data
                var table = new DataTable("Data");
                var usedColumnNames = new List<string>();
                // Each format becomes a typed, read-only DataTable column; Double results are
                // declared as decimal columns.
                foreach (var col in colFormat)
                {
                    Type type;
                    switch (col.Type)
                    {
                        case SqlColumnFormatType.String:
                            type = typeof(string);
                            break;
                        case SqlColumnFormatType.Integer:
                            type = typeof(int);
                            break;
                        case SqlColumnFormatType.Double:
                            type = typeof(decimal);
                            break;
                        case SqlColumnFormatType.DateTime:
                            type = typeof(DateTime);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    
                    // Repeated result column names get a numeric suffix so that Columns.Add
                    // accepts them.
                    var colName = EnsureColumnNameUniqueness(usedColumnNames, col.ColName);
                    var column = table.Columns.Add(colName, type);
                    column.ReadOnly = true;
                }

                // Each row is added as an object array in the same column order the columns were
                // created in.
                foreach (var row in rows)
                {
                    var values = row.Columns.Select(sqlColumn => sqlColumn.Value).ToList();
                    table.Rows.Add(values.ToArray());
                }
                
                var defaultResultToCrm = new UniversalFunctionSqlReportResponse(request.DatabaseToWorkWith, request.ReportCode, sqlReportName, table, colFormat, UniversalFunctionSqlReportDataResult.Success, "", request.CardCode, request.ContactCode, request.SapUsername, colorLimit, noFixedColumns, scl, request.SqlReportForOutlookId, sqlLayout);

                // Serializes the whole response once only to measure its JSON length. Above
                // 5,000,000 characters, an empty SqlReportReturnReportToLarge response is sent
                // instead.
                var count = JsonConvert.SerializeObject(defaultResultToCrm).Length;

                if (count > 5000000)
                {
                    return new UniversalFunctionSqlReportResponse(request.DatabaseToWorkWith, request.ReportCode, sqlReportName, new DataTable(), null, UniversalFunctionSqlReportDataResult.SqlReportReturnReportToLarge, "SQL Report can max return up to 5 million chars for CRM for Outlook", request.CardCode, request.ContactCode, request.SapUsername, colorLimit, noFixedColumns, scl, request.SqlReportForOutlookId, "");
                }

                return defaultResultToCrm;
            }
            catch (Exception ex)
            {
                // Any other failure after the row was read returns InternalError with the
                // exception message. Examples are placeholder substitution, the user lookup,
                // format parsing or table building.
                return new UniversalFunctionSqlReportResponse(request.DatabaseToWorkWith, request.ReportCode, sqlReportName, new DataTable(), null, UniversalFunctionSqlReportDataResult.InternalError, ex.Message, request.CardCode, request.ContactCode, request.SapUsername, colorLimit, noFixedColumns, scl, request.SqlReportForOutlookId, "");
            }
        }

        /// <summary>
        /// Returns colName, or colName plus the first free counter, and records it; 'Total' three
        /// times yields 'Total', 'Total1', 'Total2'.
        /// </summary>
        private static string EnsureColumnNameUniqueness(List<string> usedColumnNames, string colName)
        {
            var i = 1;
            var tmpColName = colName;
            while (usedColumnNames.Contains(tmpColName))
            {
                tmpColName = colName + i;
                i++;
            }

            usedColumnNames.Add(tmpColName);
            return tmpColName;
        }

        /// <summary>
        /// Holds one column's display options parsed from U_BOY_FOREX; ColumnNo is matched against
        /// 1-based result column positions.
        /// </summary>
        public class FormatEntry
        {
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

            public int ColumnNo { get; set; }
            public string GoldenArrowType { get; set; }
            public string GoldenArrowUniversalFunction { get; set; }
            public bool Editable { get; set; }
            public bool Sum { get; set; }
            public string Caption { get; set; }
        }

        public static class FormatParser
        {
            /// <summary>
            /// Splits entries and properties
            /// 
            /// Examples:
            /// 0[Edit|SUM]                      Column 0 is editable and has the Sum property
            /// 2[Edit]                          Column 2 is editable
            /// </summary>
            public static List<FormatEntry> GetEntriesFromFormat(string rawFormat)
            {
                var retLst = new List<FormatEntry>();

                // A null rawFormat throws at Split; empty segments, such as after a trailing ';',
                // are skipped.
                foreach (var rawEntry in rawFormat.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries))
                {
                    // The column number is the text before the first '['. The props are what
                    // follows it minus the last character, e.g. '2[Edit|SUM]' (length 11) gives
                    // Substring(2, 11 - 1 - 2) = 'Edit|SUM'. An entry without '[' makes Substring
                    // throw, and a non-numeric prefix makes Convert.ToInt32 throw.
                    var colIndex = rawEntry.Substring(0, rawEntry.IndexOf("["));
                    var prop = rawEntry.Substring(rawEntry.IndexOf("[") + 1, rawEntry.Length - colIndex.Length - 2);

                    var entry = new FormatEntry(Convert.ToInt32(colIndex), string.Empty, string.Empty, false, false, string.Empty);
                    foreach (var itm in prop.Split(new[] {'|'}))
                    {
                        // Property names match regardless of case.
                        var itmTmp = itm.ToUpperInvariant();
                        switch (itmTmp)
                        {
                            case "SUM":
                                entry.Sum = true;
                                break;
                            case "EDIT":
                                entry.Editable = true;
                                break;
                            default:
                                // 'LB:' sets the arrow type to 'LB:' and keeps the upper-cased
                                // rest as the function. 'CAP:' takes the caption from the original
                                // item so its case survives, e.g. 'CAP:Net Total' gives 'Net
                                // Total'. Any other text becomes the arrow type in upper case.
                                if (itmTmp.StartsWith("LB:"))
                                {
                                    entry.GoldenArrowType = "LB:";
                                    entry.GoldenArrowUniversalFunction = itmTmp.Substring(3);
                                }
                                else if (itmTmp.StartsWith("CAP:"))
                                {
                                    entry.Caption = itm.Substring(4);
                                }
                                else
                                {
                                    entry.GoldenArrowType = itmTmp;
                                }

                                break;
                        }
                    }

                    retLst.Add(entry);
                }
                return retLst;
            }
        }

        /// <summary>
        /// Holds one result row's values in column order.
        /// </summary>
        public class SqlRow
        {
            public SqlRow(SqlColumn[] columns)
            {
                Columns = columns;
            }

            public SqlRow()
            {
            }

            public SqlColumn[] Columns { get; set; }

            /// <summary>
            /// Renders each value in brackets, e.g. '[C001][5]'.
            /// </summary>
            public override string ToString()
            {
                var sb = new StringBuilder();
                foreach (var col in Columns)
                {
                    var v = col.Value.ToString();
                    sb.AppendFormat("[{0}]", v);
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Holds one result value as read by its column type.
        /// </summary>
        public class SqlColumn
        {
            public SqlColumn(object value)
            {
                Value = value;
            }

            public SqlColumn()
            {
            }

            public object Value { get; set; }

            public override string ToString()
            {
                return Value.ToString();
            }
        }
    }
}
