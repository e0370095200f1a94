/*
 * Holds one static ODBC connection and a per-table cache of column names, and uses them to restore
 * the database's own casing of column names. Connect must run before any lookup, since
 * GetColumnsNames queries through the stored connection and schema. Disconnect disposes that
 * connection.
 */
using System.Collections.Generic;
using System.Data.Odbc;
using System.Text;

namespace Elderix.TSQLToHANA.Control
{
    public class DbUtil
    {
        static readonly Dictionary<string, List<string>> CachedColumns = new Dictionary<string, List<string>>();
        private static OdbcConnection _mConnection;
        private static string _mSchema;

        public static void Connect(string server, string schema, string user, string passwd)
        {
            _mSchema = schema;
            var connection = new StringBuilder();
            
            // 32 or 64 Driver
            connection.Append(System.IntPtr.Size == 8 ? "DRIVER={B1CRHPROXY}" : "DRIVER={B1CRHPROXY32}");

            connection.AppendFormat(";UID={0};PWD={1};SERVERNODE={2};CS=\"{3}\"", user, passwd, server, schema);

            _mConnection = new OdbcConnection(connection.ToString());
            _mConnection.Open();
        }

        public static void Disconnect()
        {
            if (_mConnection != null)
            {
                _mConnection.Dispose();
            }
        }

        /// <summary>
        /// Compares case-insensitively and returns the database spelling, e.g. field "itemcode" on
        /// a table listing "ItemCode" gives "ItemCode"; with no match the field comes back
        /// unchanged.
        /// </summary>
        public static string FixColumnName(string table, string field)
        {
            var columns = GetColumnsNames(table.ToUpperInvariant());

            foreach (var column in columns)
            {
                if (column.ToUpperInvariant() == field.ToUpperInvariant())
                {
                    return column;
                }
            }

            return field;
        }

        public static List<string> GetColumnsNames(string table)
        {
            // The cache key is the table string as given, and an empty result is cached too, so a
            // table that is not found is never queried again.
            if (CachedColumns.ContainsKey(table))
            {
                return CachedColumns[table];
            }

            var columnNames = new List<string>();

            using (var command = new OdbcCommand(string.Format(@"select T0.COLUMN_NAME from SYS.COLUMNS T0 inner join SYS.OBJECTS T1 on T0.TABLE_OID = T1.OBJECT_OID where UPPER(T1.SCHEMA_NAME) = UPPER(?) and UPPER(T1.OBJECT_NAME) = UPPER(?)"), _mConnection))
            {
                // ODBC parameters are positional, so schema must be added before table to fill the
                // two placeholders in order.
                command.Parameters.AddWithValue("@schema", _mSchema ?? string.Empty);
                command.Parameters.AddWithValue("@table", table ?? string.Empty);

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        columnNames.Add(reader.GetString(0));
                    }
                }
            }

            CachedColumns.Add(table, columnNames);

            return columnNames;
        }
    }
}
