/*
 * Serves user-defined field metadata for one table of a named database and caches the result per
 * database and table. It reads the field definitions, their fixed valid values, and lookup values
 * from a linked table. Get is the entry point: on a cache miss it runs GetFromDatabase, which
 * calls GetValidValuesFromRelatedTable for each field that names a related table.
 * GetUdfSqlForDbAndTable reuses Get to build a SELECT-list fragment in either bracketed or
 * double-quoted syntax, and it records a placeholder value per field in the caller's dictionary.
 * Update hands changes to the DI API worker, while Add is not supported.
 */
namespace ServerComponent.Worker.Control
{
    using System;
    using System.Collections.Generic;

    using global::Elderix.Utilities;

    using Common.Interfaces.Model;
    using Common.Logging;
    using Common.Model;

    using Connector.Web.Shared.Model;

    using Microsoft.Practices.ServiceLocation;

    using SBO.DataAccess;

    using ServerComponent.Shared.Control;
    using ServerComponent.Shared.Model;
    using ServerComponent.Worker.Control.CacheControllers;
    using ServerComponent.Worker.Model;

    public class UdfController : IDataLegacyAddUpdateController<UdfsRequest, UdfsResponse>
    {
        private readonly IDataLayerInstance _dataLayerInstance;

        /// <summary>
        /// Built once from the same data layer instance and used only to create the SqlBuilder for
        /// each query.
        /// </summary>
        private readonly SqlHelper _sqlHelper;

        public UdfController(
            IDataLayerInstance dataLayerInstance)
        {
            this._dataLayerInstance = dataLayerInstance;

            this._sqlHelper = new SqlHelper(dataLayerInstance);
        }

        public UdfsResponse Get(
            HeaderPacket header,
            UdfsRequest request)
        {
            // The key joins database and table with an underscore, so database ABC and table XYZ
            // give ABC_XYZ. The header argument is not read.
            string cacheKey = request.DatabaseToWorkWith + "_" + request.Table;

            // On a miss the factory runs GetFromDatabase. The call also passes a ten-second
            // TimeSpan and the cache name UdfCache.
            return
                new UdfsResponse(
                    ServerCacheController.Instance.GetOrAdd(
                        cacheKey,
                        () => this.GetFromDatabase(request),
                        TimeSpan.FromSeconds(10),
                        "UdfCache"));
        }

        /// <summary>
        /// Doubles each closing bracket so that a name can sit inside [ ]; for example, a]b becomes
        /// a]]b. A null input returns null.
        /// </summary>
        private static string EscapeBracketIdentifier(string identifier)
        {
            return identifier?.Replace("]", "]]");
        }

        /// <summary>
        /// Doubles each double quote for the quoted-identifier syntax, so a"b becomes a""b. A null
        /// input returns null.
        /// </summary>
        private static string EscapeQuotedIdentifier(string identifier)
        {
            return identifier?.Replace("\"", "\"\"");
        }

        /// <summary>
        /// Runs two queries against the given database. The first reads one row per field of the
        /// table from CUFD, left-joined to OUTB for the related table's object type. The second
        /// adds fixed values from UFD1. The result is keyed by U_ plus the upper-cased alias.
        /// </summary>
        private Dictionary<string, Udf> GetFromDatabase(
            UdfsRequest request)
        {
            Dictionary<string, Udf> foundUdfs = new Dictionary<string, Udf>();

            // Only the database name is spliced into the SQL text, so it is escaped; the table
            // name goes in as the @Table parameter.
            string database = EscapeBracketIdentifier(request.DatabaseToWorkWith);

            SqlBuilder sqlToLoadMetaData = this._sqlHelper.InitializeSqlBuilder();
            sqlToLoadMetaData.AppendFormat("SELECT T0.FieldID, ");
            sqlToLoadMetaData.AppendFormat("T0.AliasID, ");
            sqlToLoadMetaData.AppendFormat("T0.Descr, ");
            sqlToLoadMetaData.AppendFormat("T0.TypeID, ");
            sqlToLoadMetaData.AppendFormat("T0.RTable, ");
            sqlToLoadMetaData.AppendFormat("T0.EditSize, ");
            sqlToLoadMetaData.AppendFormat("T0.Dflt AS DefaultValue, ");
            sqlToLoadMetaData.AppendFormat("T0.NotNull AS Mandatory, ");
            sqlToLoadMetaData.AppendFormat("T1.ObjectType AS RTableType");
            sqlToLoadMetaData.AppendFormat("FROM [{0}].dbo.CUFD T0", database);
            sqlToLoadMetaData.AppendFormat("LEFT JOIN [{0}].dbo.OUTB T1 ON T0.RTable = T1.TableName", database);
            sqlToLoadMetaData.AppendFormat("WHERE T0.TableID = @Table");

            IDataLayerCommand metaDataCommand = new DataLayerCommand(sqlToLoadMetaData.ToString());
            metaDataCommand.AddParameter("@Table", request.Table);

            using (IDataLayerReader reader = this._dataLayerInstance.GetRecords(metaDataCommand))
            {
                foreach (IDataLayerReaderRow row in reader.Rows)
                {
                    int fieldId = row.GetValueAsInteger("FieldID");
                    string aliasId = row.GetValueAsString("AliasID");
                    string description = row.GetValueAsString("Descr");
                    string relatedTable = row.GetValueAsString("RTable");
                    // This cast object type later decides which code and name columns
                    // GetValidValuesFromRelatedTable selects.
                    UdfRelateTableType relatedTableType = (UdfRelateTableType)row.GetValueAsInteger("RTableType");
                    int editSize = row.GetValueAsInteger("EditSize");
                    UdfType udfType;

                    // Type codes B, D, N and M map to their own kinds. Any other code, including
                    // null or empty, falls to Alphanumeric.
                    switch (row.GetValueAsString("TypeId"))
                    {
                        case "B":
                            udfType = UdfType.Boolean;
                            break;

                        case "D":
                            udfType = UdfType.DateTime;
                            break;

                        case "N":
                            udfType = UdfType.Numeric;
                            break;

                        case "M":
                            udfType = UdfType.Memo;
                            break;

                        default:
                            udfType = UdfType.Alphanumeric;
                            break;
                    }

                    bool isMandatory = row.GetValueAsBoolean("Mandatory");

                    string defaultValue = row.GetValueAsString("DefaultValue");

                    Dictionary<string, string> validValues = new Dictionary<string, string>();

                    // Lookup values are loaded only for fields that name a related table. Other
                    // fields keep an empty dictionary, which the UFD1 pass below can still fill.
                    if (!string.IsNullOrWhiteSpace(relatedTable))
                    {
                        validValues =
                            this.GetValidValuesFromRelatedTable(
                                new UdfRelatedTableValidValuesRequest(
                                    request.DatabaseToWorkWith,
                                    relatedTable,
                                    relatedTableType));
                    }

                    // Dictionary.Add throws if two rows give the same upper-cased alias, for
                    // example Color and COLOR both becoming U_COLOR. The value-type argument is
                    // chosen from udfType by the nested conditional and falls back to Text.
                    foundUdfs.Add(
                        "U_" + aliasId.ToUpperInvariant(),
                        new Udf(
                            fieldId,
                            aliasId,
                            description,
                            udfType,
                            relatedTable,
                            relatedTableType,
                            validValues,
                            editSize,
                            isMandatory,
                            defaultValue,
                            udfType == UdfType.Date ? UdfValueType.AsDateTime : udfType == UdfType.Numeric ? UdfValueType.AsInt : udfType == UdfType.UnitsAndTotals ? UdfValueType.AsDecimal : UdfValueType.Text,
                            UdfStructure.SetByEmployee));
                }
            }

            // Reads the fixed valid values of every field of the table, carrying the alias from
            // CUFD so each row can be matched to an entry built above.
            IDataLayerCommand command =
                new DataLayerCommand(
                    $"SELECT T1.AliasID, T0.FldValue, T0.Descr FROM [{database}].dbo.UFD1 T0 JOIN [{database}].dbo.CUFD T1 ON T0.TableID = T1.TableID AND T0.FieldID = T1.FieldID WHERE T0.TableID = @Table");
            command.AddParameter("@Table", request.Table);

            using (IDataLayerReader reader = this._dataLayerInstance.GetRecords(command))
            {
                foreach (IDataLayerReaderRow row in reader.Rows)
                {
                    string aliasId = "U_" + row.GetValueAsString("AliasID").ToUpperInvariant();

                    // Rows for aliases that the first pass did not load are skipped.
                    if (!foundUdfs.ContainsKey(aliasId))
                    {
                        continue;
                    }

                    string valueOrCode = row.GetValueAsString("FldValue");

                    Dictionary<string, string> validValues = foundUdfs[aliasId].ValidValues;

                    // A code that is already present, such as one loaded from the related table,
                    // keeps its first description; later duplicates are ignored.
                    if (!validValues.ContainsKey(valueOrCode))
                    {
                        string description = row.GetValueAsString("Descr");

                        validValues.Add(valueOrCode, description);
                    }
                }
            }

            return foundUdfs;
        }

        /// <summary>
        /// Loads code-to-name pairs from the table named by RelatedTable, addressed with a leading
        /// @ inside brackets. The related table type picks which columns serve as code and name. An
        /// unknown type is logged at debug level and yields an empty dictionary without running a
        /// query.
        /// </summary>
        internal Dictionary<string, string> GetValidValuesFromRelatedTable(
            UdfRelatedTableValidValuesRequest request)
        {
            Dictionary<string, string> validValues = new Dictionary<string, string>();

            SqlBuilder sql = this._sqlHelper.InitializeSqlBuilder();

            string database = EscapeBracketIdentifier(request.DatabaseToWorkWith);
            // Both names are spliced into the SQL text, so both are bracket-escaped; the query has
            // no parameters.
            string relatedTable = EscapeBracketIdentifier(request.RelatedTable);

            switch (request.RelateTableType)
            {
                case UdfRelateTableType.User:
                case UdfRelateTableType.General:
                case UdfRelateTableType.Document:
                    // User, General and Document tables share the Code and Name columns.
                    sql.AppendFormat("SELECT Code, Name FROM [{0}].dbo.[@{1}]", database, relatedTable);
                    break;

                case UdfRelateTableType.GeneralRow:
                    // For row tables the line number is returned as the name.
                    sql.AppendFormat("SELECT Code, LineId AS Name FROM [{0}].dbo.[@{1}]", database, relatedTable);
                    break;

                case UdfRelateTableType.DocumentHeader:
                    sql.AppendFormat("SELECT DocEntry AS Code, DocNum AS Name FROM [{0}].dbo.[@{1}]", database, relatedTable);
                    break;

                case UdfRelateTableType.DocumentRow:
                    sql.AppendFormat("SELECT DocEntry AS Code, LineId AS Name FROM [{0}].dbo.[@{1}]", database, relatedTable);
                    break;

                default:
                    ServiceLocator.Current.GetInstance<ILogController>()
                        .LogMessage($"GetValidValuesFromRelatedTable - Unknown Related Table Type: {request.RelateTableType}", LogEntryType.Debug);
                    return new Dictionary<string, string>();
            }

            IDataLayerCommand command = new DataLayerCommand(sql.ToString());

            using (IDataLayerReader reader = this._dataLayerInstance.GetRecords(command))
            {
                foreach (IDataLayerReaderRow row in reader.Rows)
                {
                    string code = row.GetValueAsString("Code");
                    // If several rows share a code, the first row's name is kept.
                    if (!validValues.ContainsKey(code))
                    {
                        validValues.Add(code, row.GetValueAsString("Name"));
                    }
                }
            }

            return validValues;
        }

        /// <summary>
        /// Builds a SELECT-list fragment in which every piece ends in a comma and space, so the
        /// caller must add at least one more column after it. For each field it emits the field
        /// column and a related-value column. It also adds a placeholder UdfValue to foundUdfs
        /// under U_ plus the alias as stored, which throws if the caller's dictionary already holds
        /// that key.
        /// </summary>
        internal string GetUdfSqlForDbAndTable(
            UdfsRequest request,
            Dictionary<string, UdfValue> foundUdfs,
            bool forceHanaSyntax = false,
            string tableAlias = "T0")
        {
            // forceHanaSyntax switches to double-quoted names with no dbo schema instead of
            // bracketed names.
            string database = forceHanaSyntax ? EscapeQuotedIdentifier(request.DatabaseToWorkWith) : EscapeBracketIdentifier(request.DatabaseToWorkWith);

            // Takes the field list from Get, so it shares the per-database-and-table cache. An
            // empty header is enough because Get does not read it.
            UdfsResponse udfList = this.Get(new HeaderPacket(), request);

            string customFieldsSQL = string.Empty;
            foreach (KeyValuePair<string, Udf> keyValuePair in udfList.Udfs)
            {
                Udf udf = keyValuePair.Value;

                string key = "U_" + udf.Alias;

                foundUdfs.Add(key, new UdfValue(udf.Alias, udf.Description, udf.Type, DateTime.MinValue, 0, 0, string.Empty, string.Empty));

                if (forceHanaSyntax)
                {
                    customFieldsSQL += $@"{tableAlias}.""{key}"", ";
                }
                else
                {
                    // For alias Color on T0 with no related table, this line and the else branch
                    // below give: T0.U_Color, '' AS U_Color_RELATEDVALUE, followed by a trailing
                    // comma and space.
                    customFieldsSQL += $"{tableAlias}.{key}, ";
                }

                // Every field gets a column with this name, so the result set has the same shape
                // whether or not a lookup exists.
                string relatedValueKey = key + "_RELATEDVALUE";

                if (!string.IsNullOrEmpty(udf.RelatedTable))
                {
                    string relatedTable = forceHanaSyntax ? EscapeQuotedIdentifier(udf.RelatedTable) : EscapeBracketIdentifier(udf.RelatedTable);

                    switch (udf.RelatedTableType)
                    {
                        case UdfRelateTableType.User:
                        case UdfRelateTableType.General:
                            if (forceHanaSyntax)
                            {
                                // MAX makes the correlated subquery return at most one value per
                                // outer row, even when the code repeats in the lookup table.
                                customFieldsSQL += $@"(SELECT MAX(TS0.""Name"") FROM ""{database}"".""@{relatedTable}"" TS0 WHERE TS0.""Code"" = {tableAlias}.""{key}"") AS ""{relatedValueKey}"", ";
                            }
                            else
                            {
                                customFieldsSQL += $"(SELECT MAX(TS0.Name) FROM [{database}].dbo.[@{relatedTable}] TS0 WHERE TS0.Code = {tableAlias}.{key}) AS {relatedValueKey}, ";
                            }

                            break;

                        case UdfRelateTableType.GeneralRow:
                            if (forceHanaSyntax)
                            {
                                customFieldsSQL += $@"(SELECT MAX(TS0.""LineId"") AS Name FROM ""{database}"".""@{relatedTable}"" TS0 WHERE TS0.""Code"" = {tableAlias}.""{key}"") AS ""{relatedValueKey}"", ";
                            }
                            else
                            {
                                customFieldsSQL += $"(SELECT MAX(TS0.LineId) AS Name FROM [{database}].dbo.[@{relatedTable}] TS0 WHERE TS0.Code = {tableAlias}.{key}) AS {relatedValueKey}, ";
                            }

                            break;

                        case UdfRelateTableType.DocumentHeader:
                            if (forceHanaSyntax)
                            {
                                customFieldsSQL += $@"(SELECT MAX(TS0.""DocNum"") AS Name FROM ""{database}"".""@{relatedTable}"" TS0 WHERE TS0.""DocEntry"" = {tableAlias}.""{key}"") AS ""{relatedValueKey}"", ";
                            }
                            else
                            {
                                customFieldsSQL += $"(SELECT MAX(TS0.DocNum) AS Name FROM [{database}].dbo.[@{relatedTable}] TS0 WHERE TS0.DocEntry = {tableAlias}.{key}) AS {relatedValueKey}, ";
                            }

                            break;

                        case UdfRelateTableType.DocumentRow:
                            if (forceHanaSyntax)
                            {
                                customFieldsSQL += $@"(SELECT MAX(TS0.""LineId"") AS Name FROM ""{database}"".""@{relatedTable}""TS0 WHERE TS0.""DocEntry"" = {tableAlias}.""{key}"") AS ""{relatedValueKey}"", ";
                            }
                            else
                            {
                                customFieldsSQL += $"(SELECT MAX(TS0.LineId) AS Name FROM [{database}].dbo.[@{relatedTable}] TS0 WHERE TS0.DocEntry = {tableAlias}.{key}) AS {relatedValueKey}, ";
                            }

                            break;

                        // Related table types without a lookup rule get an empty string, the same
                        // as fields with no related table.
                        default:
                            if (forceHanaSyntax)
                            {
                                customFieldsSQL += $@"'' AS ""{relatedValueKey}"", ";
                            }
                            else
                            {
                                customFieldsSQL += $"'' AS {relatedValueKey}, ";
                            }

                            break;
                    }
                }
                else
                {
                    if (forceHanaSyntax)
                    {
                        customFieldsSQL += $@"'' AS ""{relatedValueKey}"", ";
                    }
                    else
                    {
                        customFieldsSQL += $"'' AS {relatedValueKey}, ";
                    }
                }
            }

            return customFieldsSQL;
        }

        /// <summary>
        /// Adding fields is not supported here and always throws NotSupportedException.
        /// </summary>
        public IResponse Add(HeaderPacket header, ISingleDatabaseRequest request)
        {
            throw new NotSupportedException();
        }

        public IResponse Update(
            HeaderPacket headerPacket,
            ISingleDatabaseRequest request)
        {
            // The cast throws InvalidCastException if any other request type is passed.
            UdfUpdateRequest updateRequest = (UdfUpdateRequest)request;

            // Connection details are resolved from the header and the target database before the
            // change is handed to the DI API worker.
            SapConnectionInformation connectionInformation =
                SubscriptionController.GetConnectionInformationFromRequestAndDatabase(headerPacket, updateRequest.DatabaseToWorkWith);

            DiApiWorkerController.Instance.UpdateUdf(connectionInformation, updateRequest);

            // The response only echoes the database, card code and contact person code from the
            // request.
            return new UdfUpdateResponse(updateRequest.DatabaseToWorkWith, updateRequest.CardCode, updateRequest.ContactPersonCode);
        }
    }
}
