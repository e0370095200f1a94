/*
 * Builds, for one database and table, a dictionary of user-defined field descriptions keyed by
 * "U_" plus the upper-cased alias, and serves it through a shared cache. Get forms the cache key
 * and hands GetFromDatabase to the cache. GetFromDatabase first reads the field definitions from
 * CUFD. It maps the TypeID and EditType codes to a type, structure and value type, and for each
 * field that names a related table it asks GetUdfValidValuesFromRelatedTableController for that
 * table's code/name pairs. A second query then reads UFD1 and adds each field's listed values to
 * those same dictionaries, so it has to run after the first loop has filled responseList.
 */
using System;
using System.Collections.Generic;
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using ServerComponent.Worker.Control.CacheControllers;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
    public class GetUdfControllerLegacy : IDataGetController<IUdfsRequest, UdfsResponse>
    {
        private readonly SBO.DataAccess.IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;
        /// <summary>
        /// Built over the same data layer instance as this controller, so the related-table lookups
        /// use the same data access as the CUFD query.
        /// </summary>
        private readonly GetUdfValidValuesFromRelatedTableController _getUdfValidValuesFromRelatedTable;
        public GetUdfControllerLegacy(SBO.DataAccess.IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
            _getUdfValidValuesFromRelatedTable = new GetUdfValidValuesFromRelatedTableController(dataLayerInstance);
        }

        public UdfsResponse Get(HeaderPacket header, IUdfsRequest request)
        {
            // The key joins database and table with an underscore: database "DB1" and table "OCRD"
            // give "DB1_OCRD". Every request for that pair shares one entry under the "UdfCache"
            // name, with a ten-second lifetime.
            var cacheKey = $"{request.DatabaseToWorkWith}_{request.Table}";
            return new UdfsResponse(ServerCacheController.Instance.GetOrAdd(cacheKey, () => GetFromDatabase(header, request), TimeSpan.FromSeconds(10), "UdfCache"));
        }

        /// <summary>
        /// Doubles each closing bracket so the name stays inside the [ ] it is placed in: "a]b"
        /// becomes "a]]b". A null name yields null through the ?. operator.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            return name?.Replace("]", "]]");
        }

        /// <summary>
        /// Runs two queries in a fixed order. The first creates one Udf per CUFD row; the second
        /// can only add values to Udfs the first has already created.
        /// </summary>
        private Dictionary<string, Udf> GetFromDatabase(HeaderPacket header, IUdfsRequest request)
        {
            var responseList = new Dictionary<string, Udf>();
            var b = _sqlHelper.InitializeSqlBuilder();
            b.AppendFormat(@"SELECT T0.FieldID, ");
            b.AppendFormat(@"T0.AliasID, ");
            b.AppendFormat(@"T0.Descr, ");
            b.AppendFormat(@"T0.TypeID, ");
            b.AppendFormat(@"T0.EditType, ");
            b.AppendFormat(@"T0.RTable, ");
            b.AppendFormat(@"T0.EditSize, ");
            b.AppendFormat(@"T0.Dflt AS DefaultValue, ");
            b.AppendFormat(@"T0.NotNull AS Mandatory, ");
            b.AppendFormat(@"T1.ObjectType AS RTableType");
            // The database name is placed into the SQL text because identifiers can't be
            // parameters; only the table filter goes through @Table.
            b.AppendFormat(@"FROM [{0}].dbo.CUFD T0", EscapeIdentifier(request.DatabaseToWorkWith));
            // The LEFT JOIN keeps fields whose RTable matches no OUTB row; for those rows
            // RTableType comes back NULL.
            b.AppendFormat(@"LEFT JOIN [{0}].dbo.OUTB T1 ON T0.RTable = T1.TableName", EscapeIdentifier(request.DatabaseToWorkWith));
            b.AppendFormat(@"WHERE T0.TableID = @Table");

            var cmd = new SBO.DataAccess.DataLayerCommand(b.ToString());
            cmd.AddParameter("@Table", request.Table);
            using (var reader = _dataLayerInstance.GetRecords(cmd))
            {
                foreach (var row in reader.Rows)
                {
                    var fieldId = row.GetValueAsInteger("FieldID");
                    var aliasId = row.GetValueAsString("AliasID");
                    var description = row.GetValueAsString("Descr");
                    var relatedTable = row.GetValueAsString("RTable");
                    // The integer is cast directly to UdfRelateTableType. A value the
                    // related-table controller does not list falls into its default branch, which
                    // logs a warning and returns no values.
                    var relateTableType = (UdfRelateTableType)row.GetValueAsInteger("RTableType");
                    var size = row.GetValueAsInteger("EditSize");
                    UdfType type;
                    UdfStructure structure;
                    UdfValueType valueType;

                    // TypeID sets the starting type, structure and value type. Any code other than
                    // B, D, N or M falls through to Alpha, SimpleString and String.
                    switch (row.GetValueAsString("TypeId"))
                    {
                        case "B":
                            type = UdfType.YesNo_YN;
                            structure = UdfStructure.ValidValuesManuallyDefined;
                            valueType = UdfValueType.YesNo;
                            break;
                        case "D":
                            type = UdfType.Date;
                            structure = UdfStructure.Date;
                            valueType = UdfValueType.Date;
                            break;
                        case "N":
                            type = UdfType.Numeric;
                            structure = UdfStructure.None;
                            valueType = UdfValueType.Number;
                            break;
                        case "M":
                            type = UdfType.Memo_Text;
                            structure = UdfStructure.TextFile;
                            valueType = UdfValueType.FreeText;
                            break;
                        default:
                            type = UdfType.Alpha;
                            structure = UdfStructure.SimpleString;
                            valueType = UdfValueType.String;
                            break;
                    }

                    // EditType only refines the structure chosen above, and codes not listed here
                    // leave it unchanged. For example, TypeID "N" gives structure None, and
                    // EditType "%" then changes it to BusinessPartner while the type stays Numeric
                    // and the value type stays Number.
                    switch (row.GetValueAsString("EditType"))
                    {
                        case "#":
                            structure = UdfStructure.ValidValues;
                            break;
                        case "R":
                            structure = UdfStructure.ValidValuesManuallyDefined;
                            break;
                        case "%":
                            structure = UdfStructure.BusinessPartner;
                            break;
                        case "?":
                            structure = UdfStructure.TaskCode;
                            break;
                        case "T":
                            structure = UdfStructure.UserCode;
                            break;
                        case "S":
                            structure = UdfStructure.SalesEmployee;
                            break;
                        case "P":
                            structure = UdfStructure.ProjectCode;
                            break;
                        case "Q":
                            structure = UdfStructure.HumanResourcesEmployee;
                            break;
                        case "M":
                            structure = UdfStructure.Measure;
                            break;
                        case "B":
                            structure = UdfStructure.Branch;
                            break;
                        case "I":
                            structure = UdfStructure.HierarchyCode;
                            break;
                    }

                    var mandatory = row.GetValueAsBoolean("Mandatory");
                    var defaultValue = row.GetValueAsString("DefaultValue");

                    var validValues = new Dictionary<string, string>();
                    // Only fields that name a related table trigger a lookup, and each such field
                    // costs one extra query. Other fields start with an empty dictionary that the
                    // UFD1 pass may still fill.
                    if (!string.IsNullOrWhiteSpace(relatedTable))
                    {
                        validValues = _getUdfValidValuesFromRelatedTable.Get(header, new UdfRelatedTableValidValuesRequest(request.DatabaseToWorkWith, relatedTable, relateTableType));
                    }

                    // Alias "Color" gives the key "U_COLOR". Dictionary.Add throws if two rows
                    // upper-case to the same key.
                    responseList.Add($@"U_{aliasId.ToUpperInvariant()}", new Udf(fieldId, aliasId, description, type, relatedTable, relateTableType, validValues, size, mandatory, defaultValue, valueType, structure));
                }
            }

            // UFD1 holds the per-field value lists. The join to CUFD on TableID and FieldID
            // supplies the alias, so each row can be matched to a key built above.
            var cmd2 = new SBO.DataAccess.DataLayerCommand(string.Format(@"SELECT T1.AliasID, T0.FldValue, T0.Descr FROM [{0}].dbo.UFD1 T0 JOIN [{0}].dbo.CUFD T1 ON T0.TableID = T1.TableID AND T0.FieldID = T1.FieldID WHERE T0.TableID = @Table", EscapeIdentifier(request.DatabaseToWorkWith)));
            cmd2.AddParameter("@Table", request.Table);
            using (var reader = _dataLayerInstance.GetRecords(cmd2))
            {
                foreach (var row in reader.Rows)
                {
                    // ReSharper disable once StringLiteralTypo
                    var aliasId = $@"U_{row.GetValueAsString("AliasID").ToUpperInvariant()}";
                    // Rows for fields that are absent from the first result are ignored.
                    if (responseList.ContainsKey(aliasId))
                    {
                        var validValue = row.GetValueAsString("FldValue");
                        var validValues = responseList[aliasId].ValidValues;
                        // A code that is already present, for example from the related table,
                        // keeps its first description, and later rows with the same code are
                        // dropped.
                        if (!validValues.ContainsKey(validValue))
                        {
                            var description = row.GetValueAsString("Descr");
                            validValues.Add(validValue, description);
                        }
                    }
                }
            }

            return responseList;
        }
    }
}
