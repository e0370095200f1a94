/*
 * Reads user-defined field definitions from a company database's CUFD, OUTB and UFD1 tables. It
 * caches them per database and table, and turns them into SQL column fragments and lookup lists.
 * GetUdfsForTable is the entry point for definitions and calls GetFromDatabase on a cache miss.
 * GetUdfSqlForDbAndTable builds on that result to emit select-list text while filling the caller's
 * dictionary with empty UdfValue slots. GetValidValuesFromRelatedTable reads code/name pairs
 * straight from a linked table. Database and table names are bracket- or quote-escaped before
 * being placed into SQL text, while table IDs travel as parameters.
 */
using System;
using System.Collections.Generic;
using B1Connector.Interface.Model;
using B1Connector.Shared.Control;
using B1Outlook.Shared.Model.Request.Objects;
using B1Outlook.Shared.Model.Response.Objects;
using B1Outlook.Shared.Model.Shared;
using Elderix.Utilities;
using Connector.Web.Shared.Model;
using SBO.DataAccess;

namespace B1Outlook.Server.Control
{
    public static class UdfController
    {
        /// <summary>
        /// Shared by all callers and guarded by locking on itself. The key is database + "_" +
        /// table, and the value maps "U_" plus the upper-cased alias to its definition. Nothing
        /// here removes entries, so a table's definitions are loaded once per process.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, Udf>> CachedUdfs =
            new Dictionary<string, Dictionary<string, Udf>>();

        /// <summary>
        /// Doubles every ']' so the name stays inside one bracketed SQL Server identifier; for
        /// example "A]B" becomes "A]]B" and is written as [A]]B]. Null passes through as null.
        /// </summary>
        internal static string EscapeIdentifier(string identifier)
        {
            return identifier == null ? null : identifier.Replace("]", "]]");
        }

        /// <summary>
        /// Same idea for double-quoted identifiers: each '"' becomes '""'.
        /// </summary>
        private static string EscapeQuotedIdentifier(string identifier)
        {
            return identifier == null ? null : identifier.Replace("\"", "\"\"");
        }

        internal static Dictionary<string, Udf> GetUdfsForTable(DataLayerInstance dataLayerInstance,
            string database, string table)
        {
            // The lock spans both the check and the database load, so two concurrent callers for
            // the same key cannot both load and Add, which would throw on the duplicate key. The
            // cost is that all loads run one at a time.
            lock (CachedUdfs)
            {
                var cacheKey = database + "_" + table;
                if (!CachedUdfs.ContainsKey(cacheKey))
                    CachedUdfs.Add(cacheKey, GetFromDatabase(dataLayerInstance, database, table));

                return CachedUdfs[cacheKey];
            }
        }

        private static Dictionary<string, Udf> GetFromDatabase(DataLayerInstance dataLayerInstance,
            string database, string table)
        {
            // First pass: one row per field of the table, joined to OUTB so that a related table
            // name yields its object type. Only the database name is spliced into the text.
            var sql = new DataLayerCommand(
                string.Format(
                    @"SELECT T0.FieldID, T0.AliasID, T0.Descr, T0.TypeID, T0.RTable, T0.EditSize, T0.Dflt AS DefaultValue, T0.NotNull AS Mandatory, T1.ObjectType AS RTableType FROM [{0}].dbo.CUFD T0 LEFT JOIN [{0}].dbo.OUTB T1 ON T0.RTable = T1.TableName WHERE T0.TableID = @Table",
                    EscapeIdentifier(database)));
            sql.AddParameter("@Table", table);

            var udfs = new Dictionary<string, Udf>();
            using (var reader = dataLayerInstance.GetRecords(sql))
            {
                foreach (var row in reader.Rows)
                {
                    var fieldId = row.GetValueAsInteger("FieldID");
                    var alias = row.GetValueAsString("AliasID");
                    var description = row.GetValueAsString("Descr");
                    var relatedTable = row.GetValueAsString("RTable");
                    // The integer read from RTableType is cast straight to the enum with no range
                    // check.
                    var relatedTableType = (UdfRelateTableType) row.GetValueAsInteger("RTableType");
                    var size = row.GetValueAsInteger("EditSize");
                    // Type codes B, D, N and M map to their types; any other code, including a
                    // missing one, stays Alfanumeric.
                    var type = UdfType.Alfanumeric;
                    switch (row.GetValueAsString("TypeId"))
                    {
                        case "B":
                            type = UdfType.YesNo;
                            break;
                        case "D":
                            type = UdfType.Date;
                            break;
                        case "N":
                            type = UdfType.Numeric;
                            break;
                        case "M":
                            type = UdfType.Memo;
                            break;
                    }
                    var mandatory = row.GetValueAsBoolean("Mandatory");
                    string defaultValue = row.GetValueAsString("DefaultValue");
                    // Starts empty; the second query below fills in the valid values.
                    var validValues = new Dictionary<string, string>();

                    // For example, alias "Color" gives the key "U_COLOR"; Add throws if two
                    // aliases upper-case to the same key.
                    udfs.Add("U_" + alias.ToUpperInvariant(),
                        new Udf(fieldId, alias, description, type, relatedTable, relatedTableType, validValues, size,
                            mandatory, defaultValue));
                }
            }

            // Second pass: the allowed values UFD1 lists for this table, each carrying its field
            // alias from CUFD so it can be matched to a key built the same way as above.
            sql = new DataLayerCommand(
                string.Format(
                    @"SELECT T1.AliasID, T0.FldValue, T0.Descr FROM [{0}].dbo.UFD1 T0 JOIN [{0}].dbo.CUFD T1 ON T0.TableID = T1.TableID AND T0.FieldID = T1.FieldID WHERE T0.TableID = @Table",
                    EscapeIdentifier(database)));
            sql.AddParameter("@Table", table);

            using (var reader = dataLayerInstance.GetRecords(sql))
            {
                foreach (var row in reader.Rows)
                {
                    var alias = "U_" + row.GetValueAsString("AliasID").ToUpperInvariant();
                    // Rows for aliases not read in the first pass are skipped. If the same value
                    // appears twice, only the first description is kept.
                    if (udfs.ContainsKey(alias))
                    {
                        var index = row.GetValueAsString("FldValue");
                        var validValues = udfs[alias].ValidValues;
                        if (!validValues.ContainsKey(index))
                        {
                            var value = row.GetValueAsString("Descr");
                            validValues.Add(index, value);
                        }
                    }
                }
            }

            return udfs;
        }

        internal static Dictionary<string, string> GetValidValuesFromRelatedTable(string apiKey,
            UdfRelatedTableValidValuesRequest request)
        {
            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var type = DatabaseFactoryController.GetFactoryType(apiKey);

            var validValues = new Dictionary<string, string>();

            var sqlBuilder = new SqlBuilder();

            // Every factory type except Hana1 gets a dirty-read prefix in the same batch as the
            // select.
            if (type != FactoryType.Hana1)
            {
                sqlBuilder.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED; ");
            }

            var database = EscapeIdentifier(request.Database);
            var relatedTable = EscapeIdentifier(request.RelatedTable);

            // Each related-table type chooses which columns serve as Code and Name; for example,
            // UDO document tables return DocEntry as Code and DocNum as Name. User tables are
            // addressed with an '@' prefix inside the brackets, and any other type throws.
            switch (request.RelateTableType)
            {
                case UdfRelateTableType.NormalTable:
                case UdfRelateTableType.MasterDataTable:
                    sqlBuilder.AppendFormat("SELECT Code, Name FROM [{0}].dbo.[@{1}]", database,
                        relatedTable);
                    break;
                case UdfRelateTableType.GridUdoSubTable:
                    sqlBuilder.AppendFormat("SELECT Code, LineId AS Name FROM [{0}].dbo.[@{1}]", database,
                        relatedTable);
                    break;
                case UdfRelateTableType.UdoDocumentTable:
                    sqlBuilder.AppendFormat("SELECT DocEntry AS Code, DocNum AS Name FROM [{0}].dbo.[@{1}]",
                        database, relatedTable);
                    break;
                case UdfRelateTableType.UdfNormalUdoSubTable:
                    sqlBuilder.AppendFormat("SELECT DocEntry AS Code, LineId AS Name FROM [{0}].dbo.[@{1}]",
                        database, relatedTable);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            var sql = new DataLayerCommand(sqlBuilder.ToString());
            using (var reader = dataLayer.GetRecords(sql))
            {
                foreach (var row in reader.Rows)
                {
                    string code = row.GetValueAsString("Code");
                    // Duplicate codes keep the first Name read.
                    if (!validValues.ContainsKey(code))
                        validValues.Add(code, row.GetValueAsString("Name"));
                }
            }


            return validValues;
        }

        internal static string GetUdfSqlForDbAndTable(DataLayerInstance instance, string database, string table,
            Dictionary<string, UdfValue> foundUdfs,
            bool forceHanaSyntax = false, string tableAlias = "T0")
        {
            var udfs = GetUdfsForTable(instance, database, table);
            string additionalSelectStatements = String.Empty;
            // forceHanaSyntax switches all identifier quoting from brackets to double quotes, and
            // the escaping follows suit.
            var escapedDatabase = forceHanaSyntax ? EscapeQuotedIdentifier(database) : EscapeIdentifier(database);
            foreach (var udf in udfs)
            {
                var udfItem = udf.Value;
                // Built from the alias as stored, not upper-cased like the cache key.
                var name = "U_" + udfItem.Alias;
                // Placeholder values (minimum date, zeros, empty strings) for the caller to fill
                // once rows are read.
                foundUdfs.Add(name,
                    new UdfValue(udfItem.Alias, udfItem.Description, udfItem.Type, DateTime.MinValue, 0d, 0,
                        string.Empty,
                        string.Empty));
                if (forceHanaSyntax)
                    additionalSelectStatements += String.Format("{0}.\"{1}\", ", tableAlias, name);
                else
                    additionalSelectStatements += String.Format("{0}.{1}, ", tableAlias, name);

                // Every UDF gets this second column so the result shape is fixed: either a
                // looked-up name or an empty string literal.
                string newAlais = name + "_RELATEDVALUE";
                if (!string.IsNullOrEmpty(udfItem.RelatedTable))
                {
                    var relatedTable = forceHanaSyntax
                        ? EscapeQuotedIdentifier(udfItem.RelatedTable)
                        : EscapeIdentifier(udfItem.RelatedTable);
                    switch (udfItem.RelatedTableType)
                    {
                        case UdfRelateTableType.NormalTable:
                        case UdfRelateTableType.MasterDataTable:
                            // MAX keeps each correlated subquery scalar when several rows share
                            // the key, and yields NULL when none match.
                            if (forceHanaSyntax)
                                additionalSelectStatements +=
                                    String.Format("(SELECT MAX(TS0.\"Name\") FROM \"{0}\".\"@{1}\" TS0 WHERE TS0.\"Code\" = {2}.\"{3}\") AS \"{4}\", ",
                                        escapedDatabase,
                                        relatedTable, tableAlias, name, newAlais);
                            else
                                additionalSelectStatements +=
                                    String.Format("(SELECT MAX(TS0.Name) FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.Code = {2}.{3}) AS {4}, ",
                                        escapedDatabase,
                                        relatedTable, tableAlias, name, newAlais);
                            break;
                        case UdfRelateTableType.GridUdoSubTable:
                            if (forceHanaSyntax)
                                additionalSelectStatements +=
                                    String.Format(
                                        "(SELECT MAX(TS0.\"LineId\") AS Name FROM \"{0}\".\"@{1}\" TS0 WHERE TS0.\"Code\" = {2}.\"{3}\") AS \"{4}\", ",
                                        escapedDatabase,
                                        relatedTable, tableAlias, name, newAlais);
                            else
                                additionalSelectStatements +=
                                    String.Format(
                                        "(SELECT MAX(TS0.LineId) AS Name FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.Code = {2}.{3}) AS {4}, ",
                                        escapedDatabase,
                                        relatedTable, tableAlias, name, newAlais);
                            break;
                        case UdfRelateTableType.UdoDocumentTable:
                            if (forceHanaSyntax)
                                additionalSelectStatements +=
                                    String.Format(
                                        "(SELECT MAX(TS0.\"DocNum\") AS Name FROM \"{0}\".\"@{1}\" TS0 WHERE TS0.\"DocEntry\" = {2}.\"{3}\") AS \"{4}\", ",
                                        escapedDatabase,
                                        relatedTable, tableAlias, name, newAlais);
                            else
                                additionalSelectStatements +=
                                    String.Format(
                                        "(SELECT MAX(TS0.DocNum) AS Name FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.DocEntry = {2}.{3}) AS {4}, ",
                                        escapedDatabase,
                                        relatedTable, tableAlias, name, newAlais);
                            break;
                        case UdfRelateTableType.UdfNormalUdoSubTable:
                            if (forceHanaSyntax)
                                additionalSelectStatements +=
                                    String.Format(
                                        "(SELECT MAX(TS0.\"LineId\") AS Name FROM \"{0}\".\"@{1}\"TS0 WHERE TS0.\"DocEntry\" = {2}.\"{3}\") AS \"{4}\", ",
                                        escapedDatabase,
                                        relatedTable, tableAlias, name, newAlais);
                            else
                                additionalSelectStatements +=
                                    String.Format(
                                        "(SELECT MAX(TS0.LineId) AS Name FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.DocEntry = {2}.{3}) AS {4}, ",
                                        escapedDatabase,
                                        relatedTable, tableAlias, name, newAlais);
                            break;
                        // Types not handled above still produce the empty placeholder column.
                        default:
                            if (forceHanaSyntax)
                                additionalSelectStatements += String.Format("'' AS \"{0}\", ", newAlais);
                            else
                                additionalSelectStatements += String.Format("'' AS {0}, ", newAlais);

                            break;
                    }
                }
                else
                {
                    if (forceHanaSyntax)
                        additionalSelectStatements += String.Format("'' AS \"{0}\", ", newAlais);
                    else
                        additionalSelectStatements += String.Format("'' AS {0}, ", newAlais);
                }
            }


            return additionalSelectStatements;
        }

        /// <summary>
        /// Resolves connection details for the request's database from the header and passes the
        /// whole request to the DI API worker singleton. It answers with the database, card code
        /// and contact person code echoed from the request.
        /// </summary>
        internal static UdfUpdateResponse UdfUpdateController(HeaderPacket headerPacket, UdfUpdateRequest request)
        {
            SapConnectionInformation information =
                SubscriptionController.GetConnectionInformationFromRequestAndDatabase(headerPacket,
                    request.DataBase);

            DiApiWorkerController.Instance.UpdateUdf(information, request);

            return new UdfUpdateResponse(request.DataBase, request.CardCode, request.ContactPersonCode);
        }
    }
}
