/*
 * Creates user-defined tables and fields in a company database while avoiding needless calls into
 * DiInstanceController. Before each creation it checks whether the table or field already exists:
 * tables by a count query against OUTB, fields against an in-memory dictionary loaded once from
 * CUFD. Only when the object is missing does it forward the request to DiInstanceController, and
 * after a field is created it also adds that field to the cache. The public Add* overloads differ
 * only in the field type, subtype, size, default value, mandatory flag and linked table they pass
 * to the shared private AddField.
 */
using System.Collections.Generic;
using System.Linq;
using B1Connector.Interface.Interface;
using B1Connector.Interface.Model;
using B1Connector.Shared.Control;
using Elderix.Utilities;
using SBO.DataAccess;

namespace B1Connector.DiApiWorkerClient.Control
{
    /// <summary>
    /// This class is wrapped around the real common DiInstanceController.
    /// Accessing fields and custom tables do not require a Di instance, and therefore we add a
    /// caching check here. This reduces the number of Di instance creation.
    /// </summary>
    internal class UserDefinedMetadataController
    {
        /// <summary>
        /// Gives the database name for the queries and is passed on to every DiInstanceController
        /// call.
        /// </summary>
        private readonly ISapConnectionInformation _connectionInformation;
        /// <summary>
        /// Data layer created once in the constructor and reused by AddTable's existence query.
        /// </summary>
        private readonly DataLayerInstance _datalayer;
        /// <summary>
        /// Starts as null and is filled on first use by GetAllUserDefinedFields. Keys are
        /// "TABLE_ALIAS" in upper case.
        /// </summary>
        private Dictionary<string, FieldEntry> _cachedUserDefinedFields;

        public UserDefinedMetadataController(ISapConnectionInformation connectionInformation)
        {
            _connectionInformation = connectionInformation;
            _datalayer = DatabaseFactoryController.GetDataLayer(connectionInformation);
        }

        /// <summary>
        /// Calls DiInstanceController.UserDefinedTablesAdd only when OUTB has no row with this
        /// TableName. Repeated calls for an existing table therefore end after the query. The
        /// result is not cached, so every call runs the query.
        /// </summary>
        public void AddTable(string tableName, string tableDescription, TableType tableType)
        {
            // Locking on the instance serializes AddTable and AddField, so two callers cannot both
            // see "missing" and both create the same object.
            lock (this)
            {
                var sb = new SqlBuilder();

                // The database name can't be a SQL parameter, so it is spliced into the text
                // inside brackets after QuoteIdentifier escapes it. The table name itself goes in
                // as the @TableName parameter.
                sb.AppendFormat("SELECT COUNT(*) FROM [{0}].dbo.[OUTB] WHERE TableName = @TableName",
                    QuoteIdentifier(_connectionInformation.Database));

                var command = new DataLayerCommand(sb.ToString());
                command.AddParameter("@TableName", tableName);

                if (_datalayer.GetValueAsInteger(command) == 0)
                {
                    DiInstanceController.UserDefinedTablesAdd(_connectionInformation, tableName, tableDescription, tableType);
                }
            }
        }

        /// <summary>
        /// Shared path for all public Add* overloads. It runs the existence check, then creation,
        /// then the cache update, all under one lock so the check and the update see the same
        /// cache.
        /// </summary>
        private void AddField(string tableUid, string fieldUid, string description, int size, FieldTypes type, FieldSubTypes subType, string defaultValue, bool mandatory, string linkedTable)
        {
            lock (this)
            {
                if (!ExistField(tableUid, fieldUid))
                {
                    DiInstanceController.UserDefinedFieldsAdd(_connectionInformation, tableUid, fieldUid, description, size, type, subType, defaultValue, mandatory, linkedTable);

                    // Upper-casing matches the way GetAllUserDefinedFieldsFromDatabase builds its
                    // keys, so lookups don't depend on case.
                    var t = tableUid.ToUpperInvariant();
                    var f = fieldUid.ToUpperInvariant();
                    var key = t + "_" + f;

                    // This check keeps Dictionary.Add from throwing if the key is already present.
                    // ExistField may have matched the "@"-prefixed form instead of this exact key.
                    if (!GetAllUserDefinedFields().ContainsKey(key))
                    {
                        _cachedUserDefinedFields.Add(key, new FieldEntry(t, f));
                    }
                }
            }
        }

        private bool ExistField(string tableName, string uid)
        {
            var t = tableName.ToUpperInvariant();
            var f = uid.ToUpperInvariant();
            var key = t + "_" + f;
            return GetAllUserDefinedFields().ContainsKey(key) || GetAllUserDefinedFields().ContainsKey("@" + key);
        }

        private Dictionary<string, FieldEntry> GetAllUserDefinedFields()
        {
            // Loads the dictionary lazily and keeps it for the life of the instance. Fields added
            // through another instance or another route after loading are not seen.
            return _cachedUserDefinedFields ?? (_cachedUserDefinedFields = GetAllUserDefinedFieldsFromDatabase());
        }

        /// <summary>
        /// Reads every TableID/AliasID pair from CUFD and upper-cases both parts. ToDictionary
        /// throws if two rows produce the same key, for example when they differ only in case.
        /// </summary>
        private Dictionary<string, FieldEntry> GetAllUserDefinedFieldsFromDatabase()
        {
            var sb = new SqlBuilder();

            sb.AppendFormat("SELECT TableID, AliasID FROM [{0}].dbo.CUFD", QuoteIdentifier(_connectionInformation.Database));
            var command = new DataLayerCommand(sb.ToString());
            var dal = DatabaseFactoryController.GetDataLayer(_connectionInformation);

            var fieldEntries = new List<FieldEntry>();
            using (var reader = dal.GetRecords(command))
            {
                foreach (var row in reader.Rows)
                {
                    var tableId = row.GetValueAsString("TableID").ToUpperInvariant();
                    var fieldAlias = row.GetValueAsString("AliasID").ToUpperInvariant();
                    fieldEntries.Add(new FieldEntry(tableId, fieldAlias));
                }
            }

            // The key layout "TABLEID_ALIAS" must match the one built in AddField and ExistField,
            // or lookups will miss.
            return fieldEntries.ToDictionary(x => x.TableId + "_" + x.FieldAlias, y => y);
        }

        /// <summary>
        /// Doubles each closing bracket so the name stays one bracketed identifier: "A]B" becomes
        /// "A]]B". A null name is returned as null.
        /// </summary>
        private static string QuoteIdentifier(string identifier)
        {
            return identifier == null ? null : identifier.Replace("]", "]]");
        }

        public void AddFieldAlphaRegular(string tableUid, string fieldUid, string description, int size, string linkedTable)
        {
            AddField(tableUid, fieldUid, description, size, FieldTypes.Alpha, FieldSubTypes.AlphaRegular, string.Empty, false, linkedTable);
        }

        public void AddFieldAlphaRegular(string tableUid, string fieldUid, string description, int size)
        {
            AddField(tableUid, fieldUid, description, size, FieldTypes.Alpha, FieldSubTypes.AlphaRegular, string.Empty, false, string.Empty);
        }

        public void AddAlphaRegular(string tableUid, string fieldUid, string description, int size, string defaultValue, bool mandatory)
        {
            AddField(tableUid, fieldUid, description, size, FieldTypes.Alpha, FieldSubTypes.AlphaRegular, defaultValue, mandatory, string.Empty);
        }

        public void AddFieldAddress(string tableUid, string fieldUid, string description)
        {
            AddField(tableUid, fieldUid, description, -1, FieldTypes.Alpha, FieldSubTypes.AlphaAddress, string.Empty, false, string.Empty);
        }

        public void AddFieldAddress(string tableUid, string fieldUid, string description, string defaultValue, bool mandatory)
        {
            AddField(tableUid, fieldUid, description, -1, FieldTypes.Alpha, FieldSubTypes.AlphaAddress, defaultValue, mandatory, string.Empty);
        }

        public void AddPhone(string tableUid, string fieldUid, string description, string defaultValue, bool mandatory)
        {
            AddField(tableUid, fieldUid, description, -1, FieldTypes.Alpha, FieldSubTypes.AlphaPhone, defaultValue, mandatory, string.Empty);
        }

        public void AddFieldPhone(string tableUid, string fieldUid, string description)
        {
            AddField(tableUid, fieldUid, description, -1, FieldTypes.Alpha, FieldSubTypes.AlphaPhone, string.Empty, false, string.Empty);
        }

        public void AddFieldPhone(string tableUid, string fieldUid, string description, string defaultValue, bool mandatory)
        {
            AddField(tableUid, fieldUid, description, -1, FieldTypes.Alpha, FieldSubTypes.AlphaPhone, defaultValue, mandatory, string.Empty);
        }

        public void AddFieldText(string tableUid, string fieldUid, string description)
        {
            AddField(tableUid, fieldUid, description, -1, FieldTypes.Text, FieldSubTypes.TextNone, string.Empty, false, string.Empty);
        }

        public void AddFieldText(string tableUid, string fieldUid, string description, string defaultValue, bool mandatory)
        {
            AddField(tableUid, fieldUid, description, -1, FieldTypes.Text, FieldSubTypes.TextNone, defaultValue, mandatory, string.Empty);
        }

        public void AddFieldNumeric(string tableUid, string fieldUid, string description)
        {
            // With no size given, numeric fields use 11.
            AddField(tableUid, fieldUid, description, 11, FieldTypes.Numeric, FieldSubTypes.NumericInteger, string.Empty, false, string.Empty);
        }

        public void AddFieldNumeric(string tableUid, string fieldUid, string description, int size)
        {
            AddField(tableUid, fieldUid, description, size, FieldTypes.Numeric, FieldSubTypes.NumericInteger, string.Empty, false, string.Empty);
        }

        public void AddFieldNumeric(string tableUid, string fieldUid, string description, int size, string defaultValue, bool mandatory)
        {
            AddField(tableUid, fieldUid, description, size, FieldTypes.Numeric, FieldSubTypes.NumericInteger, defaultValue, mandatory, string.Empty);
        }

        public void AddFieldDate(string tableUid, string fieldUid, string description)
        {
            AddField(tableUid, fieldUid, description, -1, FieldTypes.Date, FieldSubTypes.DateNone, string.Empty, false, string.Empty);
        }

        public void AddFieldTime(string tableUid, string fieldUid, string description)
        {
            AddField(tableUid, fieldUid, description, -1, FieldTypes.Date, FieldSubTypes.DateTime, string.Empty, false, string.Empty);
        }

        public void AddFieldRate(string tableUid, string fieldUid, string description)
        {
            AddField(tableUid, fieldUid, description, -1, FieldTypes.Float, FieldSubTypes.FloatRate, string.Empty, false, string.Empty);
        }

        public void AddFieldSum(string tableUid, string fieldUid, string description)
        {
            AddField(tableUid, fieldUid, description, -1, FieldTypes.Float, FieldSubTypes.FloatSum, string.Empty, false, string.Empty);
        }

        public void AddFieldPrice(string tableUid, string fieldUid, string description)
        {
            AddField(tableUid, fieldUid, description, -1, FieldTypes.Float, FieldSubTypes.FloatPrice, string.Empty, false, string.Empty);
        }

        public void AddFieldQuantity(string tableUid, string fieldUid, string description)
        {
            AddField(tableUid, fieldUid, description, -1, FieldTypes.Float, FieldSubTypes.FloatQuantity, string.Empty, false, string.Empty);
        }

        public void AddFieldPercentage(string tableUid, string fieldUid, string description)
        {
            AddField(tableUid, fieldUid, description, -1, FieldTypes.Float, FieldSubTypes.FloatPercentage, string.Empty, false, string.Empty);
        }

        public void AddFieldMeasure(string tableUid, string fieldUid, string description)
        {
            AddField(tableUid, fieldUid, description, -1, FieldTypes.Float, FieldSubTypes.FloatMeasure, string.Empty, false, string.Empty);
        }

        public void AddFieldLink(string tableUid, string fieldUid, string description)
        {
            AddField(tableUid, fieldUid, description, -1, FieldTypes.Text, FieldSubTypes.TextLink, string.Empty, false, string.Empty);
        }

        public void AddFieldImage(string tableUid, string fieldUid, string description)
        {
            AddField(tableUid, fieldUid, description, -1, FieldTypes.Alpha, FieldSubTypes.AlphaImage, string.Empty, false, string.Empty);
        }

        /// <summary>
        /// Immutable pair held as each cache value. Both parts are stored in upper case by every
        /// code path that creates one.
        /// </summary>
        private class FieldEntry
        {
            public string TableId { get; private set; }
            public string FieldAlias { get; private set; }

            public FieldEntry(string tableId, string fieldAlias)
            {
                TableId = tableId;
                FieldAlias = fieldAlias;
            }
        }
    }
}
