/*
 * Reads the user-defined fields of one record, or of every line of one record, together with their
 * definitions and allowed values. Get caches the whole answer for ten seconds under a key built
 * from database, table and primary key. On a miss, GetFromDatabase loads all fixed value lists for
 * the table first. It then reads each field definition and maps its type and edit codes. It merges
 * related-table values from GetValidValuesFromRelatedTable with the fixed lists. It queries the
 * record once per field, grouping values by line id. Definitions without values are collected
 * under the Int32.MaxValue key of the same dictionary.
 */
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Logging;
using Common.Model;
using ServerComponent.Shared.Control;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.Practices.ServiceLocation;
using ServerComponent.Worker.Control.CacheControllers;
using ServerComponent.Worker.Model;
using Connector.Web.Shared.Model;
using SBO.DataAccess;

namespace ServerComponent.Worker.Control
{
    public class GetUdfController : IDataGetController<UdfsRequestEx, UdfsResponseEx>
    {
        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;

        public GetUdfController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
        }

        public UdfsResponseEx Get(HeaderPacket header, UdfsRequestEx request)
        {
            // The key ignores PrimaryKeyUid and SecondaryKeyUid, so two requests that differ only
            // in those columns share one cache entry for its lifetime.
            var key = request.DatabaseToWorkWith + "_" + request.Table + "_" + request.PrimaryKey;
            // The factory delegate runs only when no entry is cached; the entry expires ten
            // seconds after it is added, in the "UdfCache" region.
            var result = ServerCacheController.Instance.GetOrAdd(key,
                () => this.GetFromDatabase(request), TimeSpan.FromSeconds(10), "UdfCache");

            return new UdfsResponseEx(result);
        }

        /// <summary>
        /// Returns line id → list of field values, where line id is 0 when there is no secondary
        /// key, plus the key Int32.MaxValue → field definitions without values. When the table has
        /// no field definitions, the dictionary is empty.
        /// </summary>
        private Dictionary<int, List<IUdfEx>> GetFromDatabase(UdfsRequestEx request)
        {
            // The name is escaped once and reused in every query, including the related-table
            // request, so it must not be escaped again downstream.
            var database = EscapeIdentifier(request.DatabaseToWorkWith);
            var result = new Dictionary<int, List<IUdfEx>>();

            var sqlBuilder1 = _sqlHelper.InitializeSqlBuilder();
            var command1 = new DataLayerCommand($"SELECT " +
                    $"T1.AliasID, " +
                    $"T0.FldValue, " +
                    $"T0.Descr " +
                    $"FROM [{database}].dbo.UFD1 T0 " +
                    $"JOIN [{database}].dbo.CUFD T1 ON " +
                    $"T0.TableID = T1.TableID " +
                    $"AND T0.FieldID = T1.FieldID " +
                    $"WHERE T0.TableID = @Table");
            // Table is bound as a parameter, so only the database name is spliced into this SQL.
            command1.AddParameter("@Table", request.Table);

            // Holds the fixed value lists of every field of the table; each field later picks its
            // own entries by matching alias.
            var allValidValues = new List<ValidValues>();

            using (var valuesRecords = _dataLayerInstance.GetRecords(command1))
            {
                foreach (var valueRow in valuesRecords.Rows)
                {
                    // Builds the alias as the value columns use it, upper-cased with the U_
                    // prefix, e.g. "Color" becomes "U_COLOR", to match alias2 further down.
                    var alias = "U_" + valueRow.GetValueAsString("AliasID").ToUpperInvariant();
                    var value = valueRow.GetValueAsString("FldValue");
                    var description = valueRow.GetValueAsString("Descr");
                    allValidValues.Add(new ValidValues(alias, value, description));
                }
            }

            #region Query building for UDF definitions

            // sqlBuilder1 was created earlier but is filled only here, after the value-list query
            // has finished.
            sqlBuilder1.AppendFormat("SELECT T0.FieldID, ");
            sqlBuilder1.AppendFormat("T0.AliasID, ");
            sqlBuilder1.AppendFormat("T0.Descr, ");
            sqlBuilder1.AppendFormat("T0.TypeID, ");
            sqlBuilder1.AppendFormat("T0.EditType, ");
            sqlBuilder1.AppendFormat("T0.RTable, ");
            sqlBuilder1.AppendFormat("T0.EditSize, ");
            sqlBuilder1.AppendFormat("T0.Dflt AS DefaultValue, ");
            sqlBuilder1.AppendFormat("T0.NotNull AS Mandatory, ");
            sqlBuilder1.AppendFormat("T1.ObjectType AS RTableType");
            sqlBuilder1.AppendFormat("FROM [{0}].dbo.CUFD T0", database);
            // The LEFT JOIN keeps fields that have no related table; RTableType then comes from a
            // missing OUTB row.
            sqlBuilder1.AppendFormat("LEFT JOIN [{0}].dbo.OUTB T1 ON T0.RTable = T1.TableName", database);
            sqlBuilder1.AppendFormat("WHERE T0.TableID = @Table");

            var command2 = new DataLayerCommand(sqlBuilder1.ToString());
            command2.AddParameter("@Table", request.Table);

            #endregion

            using (var udfRecords = _dataLayerInstance.GetRecords(command2))
            {
                // Collects one definition per field across the whole loop; the same list object is
                // stored under Int32.MaxValue after each field.
                var cUdfs = new List<IUdfEx>();

                foreach (var row in udfRecords.Rows)
                {
                    var fieldId = row.GetValueAsInteger("FieldID");
                    var alias = row.GetValueAsString("AliasID");
                    var description = row.GetValueAsString("Descr");
                    var relatedTable = row.GetValueAsString("RTable");
                    var relateTableType = (UdfRelateTableType)row.GetValueAsInteger("RTableType");
                    var maxLength = row.GetValueAsInteger("EditSize");
                    var typeId = row.GetValueAsString("TypeId");

                    UdfType valueType;
                    UdfStructure fieldType;

                    // TypeID sets both the value type and a default structure; any code not
                    // listed, including alphanumeric, becomes AlphaNumeric text.
                    switch (typeId)
                    {
                        case "B":
                            valueType = UdfType.Float;
                            fieldType = UdfStructure.Rate;
                            break;
                        case "D":
                            valueType = UdfType.DateTime;
                            fieldType = UdfStructure.Date;
                            break;
                        case "N":
                            valueType = UdfType.Number;
                            fieldType = UdfStructure.Decimal;
                            break;
                        case "M":
                            valueType = UdfType.Text;
                            fieldType = UdfStructure.Clob;
                            break;
                        default:
                            valueType = UdfType.AlphaNumeric;
                            fieldType = UdfStructure.Text;
                            break;
                    }

                    var editType = row.GetValueAsString("EditType");

                    // EditType can only replace the structure, never the value type. An unlisted
                    // code keeps the TypeID default, e.g. TypeID "N" with EditType "%" gives
                    // Number with Percent.
                    switch (editType)
                    {
                        case "#":
                            fieldType = UdfStructure.SummaryType;
                            break;
                        case "R":
                            fieldType = UdfStructure.Rate;
                            break;
                        case "%":
                            fieldType = UdfStructure.Percent;
                            break;
                        case "?":
                            fieldType = UdfStructure.YesNo;
                            break;
                        case "T":
                            fieldType = UdfStructure.Time;
                            break;
                        case "S":
                            fieldType = UdfStructure.UserLookup;
                            break;
                        case "P":
                            fieldType = UdfStructure.Price;
                            break;
                        case "Q":
                            fieldType = UdfStructure.Quantity;
                            break;
                        case "M":
                            fieldType = UdfStructure.Measurement;
                            break;
                        case "B":
                            fieldType = UdfStructure.SumOfElements;
                            break;
                        case "I":
                            fieldType = UdfStructure.Id;
                            break;
                    }

                    var mandatory = row.GetValueAsBoolean("Mandatory");
                    var defaultValue = row.GetValueAsString("DefaultValue");

                    // This list is per field and shared by every value row and by the definition
                    // of the field, so entries added while reading rows also appear in the
                    // definition.
                    var validValues = new List<IValidValue>();

                    // Related-table entries come first, so if a code also appears in the fixed
                    // list, the related-table description is kept.
                    if (!string.IsNullOrWhiteSpace(relatedTable))
                    {
                        validValues = GetValidValuesFromRelatedTable(new UdfRelatedTableValidValuesRequest(database,
                            relatedTable, relateTableType));
                    }

                    // For alias "Color", the value column is U_Color and the lookup column is
                    // U_Color_RELATEDVALUE, read back by that name below.
                    var valueAlias = "U_" + alias;
                    var query = "SELECT T0." + valueAlias + ", ";
                    var relatedValueAlias = valueAlias + "_RELATEDVALUE";

                    // Each subquery uses MAX, so it returns at most one display value per record
                    // row even when several related rows match.
                    if (!string.IsNullOrEmpty(relatedTable))
                    {
                        switch (relateTableType)
                        {
                            case UdfRelateTableType.MasterData:
                            case UdfRelateTableType.MasterCustomFormSettings:
                                query += "(SELECT MAX(TS0.Name) FROM [" + database + "].dbo.[@" +
                                         relatedTable + "] TS0 WHERE TS0.Code = T0." +
                                         valueAlias + ") AS " + relatedValueAlias + " ";
                                break;
                            case UdfRelateTableType.MasterCustomDataLine:
                                query += "(SELECT MAX(TS0.LineId) AS Name FROM [" + database +
                                         "].dbo.[@" + relatedTable + "] TS0 WHERE TS0.Code = T0." +
                                         valueAlias + ") AS " + relatedValueAlias + " ";
                                break;
                            case UdfRelateTableType.DocumentHeader:
                                query += "(SELECT MAX(TS0.DocNum) AS Name FROM [" + database + "].dbo.[@" +
                                         relatedTable + "] TS0 WHERE TS0.DocEntry = T0." +
                                         valueAlias + ") AS " + relatedValueAlias + " ";
                                break;
                            case UdfRelateTableType.DocumentCustomData:
                                query += "(SELECT MAX(TS0.LineId) AS Name FROM [" + database +
                                         "].dbo.[@" + relatedTable + "] TS0 WHERE TS0.DocEntry = T0." +
                                         valueAlias + ") AS " + relatedValueAlias + " ";
                                break;
                            // Related types without a lookup here, such as ObjectMatchingTable,
                            // still get an empty column, so the read below always finds it.
                            default:
                                query += "'' AS " + relatedValueAlias + " ";
                                break;
                        }
                    }
                    else
                    {
                        query += "'' AS " + relatedValueAlias + " ";
                    }

                    if (!string.IsNullOrWhiteSpace(request.SecondaryKeyUid))
                    {
                        // The secondary key column is selected only so each row can be placed
                        // under its own line id.
                        query += ", T0.[" + EscapeIdentifier(request.SecondaryKeyUid) + "] ";
                    }

                    // Table and key-column names are bracket-escaped; the key value itself is
                    // bound as @PrimaryKey.
                    query += "FROM [" + database + "].dbo.[" + EscapeIdentifier(request.Table) + "] T0 ";
                    query += "WHERE T0.[" + EscapeIdentifier(request.PrimaryKeyUid) + "] = @PrimaryKey";

                    var command = new DataLayerCommand(query);
                    command.AddParameter("@PrimaryKey", request.PrimaryKey);

                    // One query runs per field, and each returned row adds that field's value to
                    // the list of its line.
                    using (var valueRecords = _dataLayerInstance.GetRecords(command))
                    {
                        foreach (var valueRow in valueRecords.Rows)
                        {
                            var relatedValue = valueRow.GetValueAsString(valueAlias + "_RELATEDVALUE");
                            var alias2 = "U_" + alias.ToUpperInvariant();

                            // Without a secondary key, every row lands under line id 0.
                            var lineId = 0;
                            if (!string.IsNullOrWhiteSpace(request.SecondaryKeyUid))
                            {
                                lineId = valueRow.GetValueAsInteger(request.SecondaryKeyUid);
                            }

                            if (!result.ContainsKey(lineId))
                            {
                                result[lineId] = new List<IUdfEx>();
                            }

                            switch (valueType)
                            {
                                // Copies this field's fixed values whose Value is not already
                                // listed; the check compares the value as a string.
                                case UdfType.AlphaNumeric:
                                    foreach (var validValue in allValidValues)
                                    {
                                        if (alias2 == validValue.Alias
                                            && validValues.All(x => (string)x.ValueMember != validValue.Value))
                                        {
                                            validValues.Add(new ValidValue(validValue.Value, validValue.Description));
                                        }
                                    }

                                    var text = valueRow.GetValueAsString(valueAlias);
                                    var alphaValue = new UdfEx(fieldId, alias, description, text, valueType, fieldType, relatedTable,
                                        relateTableType, validValues, maxLength, mandatory, defaultValue, relatedValue);
                                    result[lineId].Add(alphaValue);
                                    break;
                                case UdfType.Text:
                                    foreach (var validValue in allValidValues)
                                    {
                                        if (alias2 == validValue.Alias
                                            && validValues.All(x => (string)x.ValueMember != validValue.Value))
                                        {
                                            validValues.Add(new ValidValue(validValue.Value, validValue.Description));
                                        }
                                    }
                                    var stringBuilder = new StringBuilder();

                                    // The stored text is split on carriage returns and each part
                                    // is re-appended with the platform newline, e.g. "a\rb"
                                    // becomes "a", newline, "b", newline. The StringBuilder itself
                                    // is passed as the value.
                                    foreach (var line in valueRow.GetValueAsString(valueAlias).Split('\r'))
                                    {
                                        stringBuilder.AppendLine(line);
                                    }

                                    var stringValue = new UdfEx(fieldId, alias, description, stringBuilder, valueType, fieldType, relatedTable,
                                        relateTableType, validValues, maxLength, mandatory, defaultValue, relatedValue);
                                    result[lineId].Add(stringValue);
                                    break;
                                case UdfType.Number:
                                    // Numeric fixed values are skipped when blank and converted
                                    // with invariant culture; a value that does not convert stops
                                    // the whole load with an error naming the field and value.
                                    foreach (var validValue in allValidValues)
                                    {
                                        if (alias2 == validValue.Alias
                                            && validValues.All(x => x.ValueMember.ToString() != validValue.Value)
                                            && !string.IsNullOrWhiteSpace(validValue.Value))
                                        {
                                            try
                                            {
                                                validValues.Add(new ValidValue(
                                                    System.Convert.ToInt64(validValue.Value,
                                                        CultureInfo.InvariantCulture), validValue.Description));
                                            }
                                            catch (Exception exception)
                                            {
                                                throw new Exception("Could not get valid value for field '" +
                                                                    validValue.Alias + "' with value '" +
                                                                    validValue.Value + "': " +
                                                                    exception.Message, exception);
                                            }
                                        }
                                    }

                                    var numberString = valueRow.GetValueAsString(valueAlias);

                                    // The stored number is parsed as Int32; empty, fractional or
                                    // out-of-range text leaves the value null, while the allowed
                                    // values are Int64.
                                    int? number = null;
                                    int tempInt;
                                    if (Int32.TryParse(numberString, out tempInt))
                                    {
                                        number = tempInt;
                                    }

                                    var numberValue = new UdfEx(fieldId, alias, description, number, valueType, fieldType,
                                        relatedTable, relateTableType, validValues, maxLength, mandatory, defaultValue, relatedValue);
                                    result[lineId].Add(numberValue);
                                    break;
                                case UdfType.Float:
                                    foreach (var validValue in allValidValues)
                                    {
                                        if (alias2 == validValue.Alias
                                            && validValues.All(x => x.ValueMember.ToString() != validValue.Value)
                                            && !string.IsNullOrWhiteSpace(validValue.Value))
                                        {
                                            try
                                            {
                                                // Float fixed values become doubles, while the field
                                                // value below is read as a decimal.
                                                validValues.Add(new ValidValue(
                                                    System.Convert.ToDouble(validValue.Value,
                                                        CultureInfo.InvariantCulture), validValue.Description));
                                            }
                                            catch (Exception exception)
                                            {
                                                throw new Exception("Could not get valid value for field '" +
                                                                    validValue.Alias + "' with value '" +
                                                                    validValue.Value + "': " +
                                                                    exception.Message, exception);
                                            }
                                        }
                                    }

                                    var floatValue = valueRow.GetValueAsDecimal(valueAlias);
                                    var decimalValue = new UdfEx(fieldId, alias, description, floatValue, valueType, fieldType,
                                        relatedTable, relateTableType, validValues, maxLength, mandatory, defaultValue, relatedValue);
                                    result[lineId].Add(decimalValue);
                                    break;
                                case UdfType.DateTime:
                                    foreach (var validValue in allValidValues)
                                    {
                                        // Dates are parsed first from the eight-digit
                                        // year-month-day form, and duplicates are then checked by
                                        // DateTime equality, not by string.
                                        if (alias2 == validValue.Alias && !string.IsNullOrWhiteSpace(validValue.Value))
                                        {
                                            try
                                            {
                                                var validDateTime = DateTime.ParseExact(validValue.Value,
                                                    "yyyyMMdd", CultureInfo.InvariantCulture);
                                                if (validValues.All(x => !x.ValueMember.Equals(validDateTime)))
                                                {
                                                    validValues.Add(new ValidValue(validDateTime,
                                                        validValue.Description));
                                                }
                                            }
                                            catch (Exception exception)
                                            {
                                                throw new Exception("Could not get valid value for field '" +
                                                                    validValue.Alias + "' with value '" +
                                                                    validValue.Value + "': " +
                                                                    exception.Message, exception);
                                            }
                                        }
                                    }
                                    var dateTimeValue = valueRow.GetValueAsDateTime(valueAlias);
                                    var dateTime = new UdfEx(fieldId, alias, description, dateTimeValue, valueType, fieldType,
                                        relatedTable, relateTableType, validValues, maxLength, mandatory, defaultValue, relatedValue);
                                    result[lineId].Add(dateTime);
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                        }

                        // After the rows are read, the field's definition is added with the value
                        // type matching its UdfType, whether or not any row was returned.
                        switch (valueType)
                        {
                            case UdfType.AlphaNumeric:
                                cUdfs.Add(new UdfEx(UdfValueType.Text, alias, description, valueType, fieldType,
                                    relatedTable, relateTableType, validValues, maxLength, mandatory, defaultValue));
                                break;
                            case UdfType.Number:
                                cUdfs.Add(new UdfEx(UdfValueType.Int, alias, description, valueType, fieldType,
                                    relatedTable, relateTableType, validValues, maxLength, mandatory, defaultValue));
                                break;
                            case UdfType.Float:
                                cUdfs.Add(new UdfEx(UdfValueType.Double, alias, description, valueType, fieldType,
                                    relatedTable, relateTableType, validValues, maxLength, mandatory, defaultValue));
                                break;
                            case UdfType.DateTime:
                                cUdfs.Add(new UdfEx(UdfValueType.DateTime, alias, description, valueType, fieldType,
                                    relatedTable, relateTableType, validValues, maxLength, mandatory, defaultValue));
                                break;
                            case UdfType.Text:
                                cUdfs.Add(new UdfEx(UdfValueType.String, alias, description, valueType, fieldType,
                                    relatedTable, relateTableType, validValues, maxLength, mandatory, defaultValue));
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }

                        // Kept under Int32.MaxValue, apart from the line-id entries; it is
                        // reassigned to the same growing list after each field.
                        result[Int32.MaxValue] = cUdfs;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Loads code/name pairs from the user table named by RelatedTable. The columns used as
        /// code and name depend on the relation type. Unknown types are logged and yield an empty
        /// list.
        /// </summary>
        private List<IValidValue> GetValidValuesFromRelatedTable(UdfRelatedTableValidValuesRequest request)
        {
            var udfts = new List<IValidValue>();

            var sqlBuilder = _sqlHelper.InitializeSqlBuilder();

            switch (request.RelateTableType)
            {
                case UdfRelateTableType.MasterData:
                case UdfRelateTableType.MasterCustomFormSettings:
                case UdfRelateTableType.ObjectMatchingTable:
                    // DatabaseToWorkWith arrives already escaped from GetFromDatabase; the table
                    // is addressed with the @ prefix used for user tables.
                    sqlBuilder.AppendFormat("SELECT Code, Name FROM [{0}].dbo.[@{1}]", request.DatabaseToWorkWith, request.RelatedTable);
                    break;
                case UdfRelateTableType.MasterCustomDataLine:
                    sqlBuilder.AppendFormat("SELECT Code, LineId AS Name FROM [{0}].dbo.[@{1}]", request.DatabaseToWorkWith, request.RelatedTable);
                    break;
                case UdfRelateTableType.DocumentHeader:
                    sqlBuilder.AppendFormat("SELECT DocEntry AS Code, DocNum AS Name FROM [{0}].dbo.[@{1}]", request.DatabaseToWorkWith, request.RelatedTable);
                    break;
                case UdfRelateTableType.DocumentCustomData:
                    sqlBuilder.AppendFormat("SELECT DocEntry AS Code, LineId AS Name FROM [{0}].dbo.[@{1}]", request.DatabaseToWorkWith, request.RelatedTable);
                    break;
                // Unknown relation types are logged and return an empty list without querying, so
                // the field simply has no related values.
                default:
                    ServiceLocator.Current.GetInstance<ILogController>().LogMessage(
                        $"GetValidValuesFromRelatedTable - Unknown Related Table Type: {request.RelateTableType}");
                    return udfts;
            }
            var command = new DataLayerCommand(sqlBuilder.ToString());

            using (var records = _dataLayerInstance.GetRecords(command))
            {
                foreach (var row in records.Rows)
                {
                    var code = row.GetValueAsString("Code");

                    // The first row for a code wins; later rows with the same code are ignored
                    // together with their names.
                    if (udfts.All(x => (string)x.ValueMember != code))
                    {
                        udfts.Add(new ValidValue(code, row.GetValueAsString("Name")));
                    }
                }
            }

            return udfts;
        }

        /// <summary>
        /// Doubles each closing bracket so a name cannot end its [..] quoting early; null stays
        /// null.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            return name?.Replace("]", "]]");
        }

        /// <summary>
        /// One fixed-value entry from the value-list table, holding the upper-cased alias with the
        /// U_ prefix, the raw stored value and its description.
        /// </summary>
        private class ValidValues
        {
            public string Alias;
            public string Value;
            public string Description;

            public ValidValues(string alias, string value, string description)
            {
                Alias = alias;
                Value = value;
                Description = description;
            }
        }
    }
}
