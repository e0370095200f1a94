/*
 * Registers user-defined tables and fields through the DI API, but only when they are not already
 * in the company database. Tables are checked with a count query against OUTB on every call.
 * Fields are checked against an in-memory dictionary that is loaded once from CUFD and then
 * extended with each field this instance adds. The public Add… methods only fix the field type,
 * subtype, size, default value and mandatory flag, then pass everything to one private AddField.
 * AddField does the existence check and the DI call while holding a lock on the instance.
 */
using System.Collections.Generic;
using System.Linq;
using Elderix.Utilities;
using SBO.DataAccess;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Interface;
using ServerComponent.Worker.DiApi.Model;

namespace ServerComponent.Worker.DiApi.Control
{
    /// <summary>
    /// Helper class to ADD new user defined fields and tables through DI Api
    /// </summary>
    internal class UserDefinedMetadataController
    {
        /// <summary>
        /// Supplies the target database name for the queries and is passed on to every DI call.
        /// </summary>
        private readonly ISapConnectionInformation _connectionInformation;
        private readonly DataLayerInstance _datalayer;
        /// <summary>
        /// Keys are the upper-case TableID and alias joined by an underscore. The dictionary is
        /// null until the first field lookup and is never reloaded, so fields added outside this
        /// instance after that load are not seen.
        /// </summary>
        private Dictionary<string, FieldEntry> _cachedUserDefinedFields;

        /// <summary>
        /// The connection information must be the concrete SapConnectionInformation type, because
        /// it is cast to that type to get the data layer; any other implementation throws
        /// InvalidCastException.
        /// </summary>
        public UserDefinedMetadataController(ISapConnectionInformation connectionInformation)
        {
            _connectionInformation = connectionInformation;
            _datalayer = DatabaseFactoryController.GetDataLayer((ServerComponent.Shared.Model.SapConnectionInformation)connectionInformation);
        }

        public void AddTable(string tableName, string tableDescription, TableType tableType)
        {
            // Locking on the instance keeps the check and the add together, so two threads calling
            // with the same table name cannot both see a count of zero and both try to create the
            // table.
            lock (this)
            {
                var queryBuilder = new SqlBuilder();
                // The database name is written into the SQL text because an identifier cannot be a
                // parameter, while the table name goes in as a parameter.
                queryBuilder.AppendFormat("SELECT COUNT(*) FROM [{0}].dbo.[OUTB] WHERE TableName = @TableName",
                    _connectionInformation.Database);
                var cmd = new DataLayerCommand(queryBuilder.ToString());
                    cmd.AddParameter("@TableName", tableName);

                // A count of zero means OUTB has no row for this name; otherwise the method
                // returns without doing anything, so repeated calls are harmless.
                if (_datalayer.GetValueAsInteger(cmd) == 0)
                {
                    DiInstanceController.UserDefinedTablesAdd(_connectionInformation, tableName, tableDescription, tableType);
                }
            }
        }

        /// <summary>
        /// Shared path for all public field helpers; helpers whose type takes no explicit size pass
        /// a size of -1.
        /// </summary>
        private void AddField(string tableUid, string fieldUid, string description, int size, FieldTypes type,
            FieldSubTypes subType, string defaultValue, bool mandatory, string linkedTable)
        {
            lock (this)
            {
                // The existence check uses only the cached dictionary, not the database, so its
                // first call triggers the one-time load from CUFD.
                if (!ExistField(tableUid, fieldUid))
                {
                    DiInstanceController.UserDefinedFieldsAdd(_connectionInformation, tableUid, fieldUid, description, size, type, subType, defaultValue,
                        mandatory, linkedTable);

                    // Add to our cached collection
                    var localTableName = tableUid.ToUpperInvariant();
                    var localFieldName = fieldUid.ToUpperInvariant();
                    // The key is built the same way as in ExistField, for example table "ocrd" and
                    // field "Color" become "OCRD_COLOR", so a later call for the same field finds
                    // it without another query.
                    var resultingKey = localTableName + "_" + localFieldName;

                    // Calling the getter rather than reading the field also guarantees the
                    // dictionary is loaded before Add is called on it.
                    if (!GetAllUserDefinedFields().ContainsKey(resultingKey))
                    {
                        _cachedUserDefinedFields.Add(resultingKey, new FieldEntry(localTableName, localFieldName));
                    }
                }
            }

        }

        private bool ExistField(string tableName, string uid)
        {
            // Upper-casing both parts makes the lookup case-insensitive and matches the
            // upper-cased keys built from CUFD.
            var upperTableName = tableName.ToUpperInvariant();
            var upperUid = uid.ToUpperInvariant();

            var resultingKey = upperTableName + "_" + upperUid;

            // the key may also be stored with a leading @
            return GetAllUserDefinedFields().ContainsKey(resultingKey) ||
                   GetAllUserDefinedFields().ContainsKey("@" + resultingKey);
        }

        private Dictionary<string, FieldEntry> GetAllUserDefinedFields()
        {
            // Loads from the database on the first call and returns the same dictionary
            // afterwards. It has no lock of its own and is reached only from AddField while the
            // instance lock is held.
            return _cachedUserDefinedFields ?? (_cachedUserDefinedFields = GetAllUserDefinedFieldsFromDatabase());
        }

        private Dictionary<string, FieldEntry> GetAllUserDefinedFieldsFromDatabase()
        {
            var queryBuilder = new SqlBuilder();

            // Reads every user-defined field of every table; only the table and alias columns are
            // needed to build the keys.
            queryBuilder.AppendFormat("SELECT TableID, AliasID FROM [{0}].dbo.CUFD", _connectionInformation.Database);
            var cmd = new DataLayerCommand(queryBuilder.ToString());

            // A data layer is requested from the factory here rather than reusing the one the
            // constructor stored.
            var dl = DatabaseFactoryController.GetDataLayer((ServerComponent.Shared.Model.SapConnectionInformation)_connectionInformation);
            var result = new List<FieldEntry>();

            using (var reader = dl.GetRecords(cmd))
            {
                foreach (var row in reader.Rows)
                {
                    // Both values are upper-cased so the keys match those built by ExistField and
                    // AddField.
                    var tableId = row.GetValueAsString("TableID").ToUpperInvariant();
                    var fieldUid = row.GetValueAsString("AliasID").ToUpperInvariant();

                    result.Add(new FieldEntry(tableId, fieldUid));
                }
            }

            // ToDictionary throws ArgumentException if two rows give the same key. For example,
            // TableID "A_B" with alias "C" and TableID "A" with alias "B_C" both give "A_B_C".
            return result.ToDictionary(x => x.TableId + "_" + x.FieldAlias, y => y);
        }

        /// <summary>
        /// Alphanumeric field with no subtype, no default value and not mandatory, linked to the
        /// given table.
        /// </summary>
        public void AddFieldAlphaRegular(string tableUid, string fieldUid, string description, int size, string linkedTable)
        {
            AddField(tableUid, fieldUid, description, size, FieldTypes.db_Alpha, FieldSubTypes.st_None, string.Empty, false, linkedTable);
        }

        public void AddFieldAlphaRegular(string tableUid, string fieldUid, string description, int size)
        {
            // Same as the overload above, but with no linked table, which is passed as an empty
            // string.
            AddField(tableUid, fieldUid, description, size, FieldTypes.db_Alpha, FieldSubTypes.st_None, string.Empty, false, string.Empty);
        }

        public void AddAlphaRegular(string tableUid, string fieldUid, string description, int size, string defaultValue, bool mandatory)
        {
            // Alphanumeric field where the caller sets the default value and the mandatory flag.
            AddField(tableUid, fieldUid, description, size, FieldTypes.db_Alpha, FieldSubTypes.st_None, defaultValue, mandatory, string.Empty);
        }

        /// <summary>
        /// Add a address field
        /// </summary>
        public void AddFieldAddress(string tableUid, string fieldUid, string description)
        {
            AddField(tableUid, fieldUid, description, -1, FieldTypes.db_Alpha, FieldSubTypes.st_Address, string.Empty, false, string.Empty);
        }

        public void AddFieldAddress(string tableUid, string fieldUid, string description, string defaultValue, bool mandatory)
        {
            // Address field with a caller-supplied default and mandatory flag; the size stays -1,
            // as for the other subtyped fields.
            AddField(tableUid, fieldUid, description, -1, FieldTypes.db_Alpha, FieldSubTypes.st_Address, defaultValue, mandatory, string.Empty);
        }

        public void AddPhone(string tableUid, string fieldUid, string description, string defaultValue, bool mandatory)
        {
            // Passes exactly the same arguments as the five-argument AddFieldPhone overload.
            AddField(tableUid, fieldUid, description, -1, FieldTypes.db_Alpha, FieldSubTypes.st_Phone, defaultValue, mandatory, string.Empty);
        }

        public void AddFieldPhone(string tableUid, string fieldUid, string description)
        {
            AddField(tableUid, fieldUid, description, -1, FieldTypes.db_Alpha, FieldSubTypes.st_Phone, string.Empty, false, string.Empty);
        }

        public void AddFieldPhone(string tableUid, string fieldUid, string description, string defaultValue, bool mandatory)
        {
            AddField(tableUid, fieldUid, description, -1, FieldTypes.db_Alpha, FieldSubTypes.st_Phone, defaultValue, mandatory, string.Empty);
        }

        public void AddFieldText(string tableUid, string fieldUid, string description)
        {
            // Memo field for long text, with no subtype.
            AddField(tableUid, fieldUid, description, -1, FieldTypes.db_Memo, FieldSubTypes.st_None, string.Empty, false, string.Empty);
        }

        public void AddFieldText(string tableUid, string fieldUid, string description, string defaultValue, bool mandatory)
        {
            AddField(tableUid, fieldUid, description, -1, FieldTypes.db_Memo, FieldSubTypes.st_None, defaultValue, mandatory, string.Empty);
        }

        public void AddFieldNumeric(string tableUid, string fieldUid, string description)
        {
            // Numeric field with a fixed size of 11 when the caller gives none.
            AddField(tableUid, fieldUid, description, 11, FieldTypes.db_Numeric, FieldSubTypes.st_None, string.Empty, false, string.Empty);
        }

        public void AddFieldNumeric(string tableUid, string fieldUid, string description, int size)
        {
            AddField(tableUid, fieldUid, description, size, FieldTypes.db_Numeric, FieldSubTypes.st_None, string.Empty, false, string.Empty);
        }

        public void AddFieldNumeric(string tableUid, string fieldUid, string description, int size, string defaultValue, bool mandatory)
        {
            AddField(tableUid, fieldUid, description, size, FieldTypes.db_Numeric, FieldSubTypes.st_None, defaultValue, mandatory, string.Empty);
        }

        public void AddFieldDate(string tableUid, string fieldUid, string description)
        {
            AddField(tableUid, fieldUid, description, -1, FieldTypes.db_Date, FieldSubTypes.st_None, string.Empty, false, string.Empty);
        }

        public void AddFieldTime(string tableUid, string fieldUid, string description)
        {
            // A time field is stored as a date-type field and is told apart only by the st_Time
            // subtype.
            AddField(tableUid, fieldUid, description, -1, FieldTypes.db_Date, FieldSubTypes.st_Time, string.Empty, false, string.Empty);
        }

        public void AddFieldRate(string tableUid, string fieldUid, string description)
        {
            // The float-based helpers from here on differ only in subtype: rate, sum, price,
            // quantity, percentage and measurement.
            AddField(tableUid, fieldUid, description, -1, FieldTypes.db_Float, FieldSubTypes.st_Rate, string.Empty, false, string.Empty);
        }

        public void AddFieldSum(string tableUid, string fieldUid, string description)
        {
            AddField(tableUid, fieldUid, description, -1, FieldTypes.db_Float, FieldSubTypes.st_Sum, string.Empty, false, string.Empty);
        }

        public void AddFieldPrice(string tableUid, string fieldUid, string description)
        {
            AddField(tableUid, fieldUid, description, -1, FieldTypes.db_Float, FieldSubTypes.st_Price, string.Empty, false, string.Empty);
        }

        public void AddFieldQuantity(string tableUid, string fieldUid, string description)
        {
            AddField(tableUid, fieldUid, description, -1, FieldTypes.db_Float, FieldSubTypes.st_Quantity, string.Empty, false, string.Empty);
        }

        public void AddFieldPercentage(string tableUid, string fieldUid, string description)
        {
            AddField(tableUid, fieldUid, description, -1, FieldTypes.db_Float, FieldSubTypes.st_Percentage, string.Empty, false, string.Empty);
        }

        public void AddFieldMeasure(string tableUid, string fieldUid, string description)
        {
            AddField(tableUid, fieldUid, description, -1, FieldTypes.db_Float, FieldSubTypes.st_Measurement, string.Empty, false, string.Empty);
        }

        public void AddFieldLink(string tableUid, string fieldUid, string description)
        {
            // A link field is a memo field with the st_Link subtype.
            AddField(tableUid, fieldUid, description, -1, FieldTypes.db_Memo, FieldSubTypes.st_Link, string.Empty, false, string.Empty);
        }

        public void AddFieldImage(string tableUid, string fieldUid, string description)
        {
            // An image field is alphanumeric with the st_Image subtype.
            AddField(tableUid, fieldUid, description, -1, FieldTypes.db_Alpha, FieldSubTypes.st_Image, string.Empty, false, string.Empty);
        }

        /// <summary>
        /// Pairs the upper-cased table id and field alias, either read from CUFD or added by
        /// AddField; the dictionary key is built from the two.
        /// </summary>
        class FieldEntry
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
