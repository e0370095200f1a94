/*
 * Buffers a whole query result in memory: the column names and types first, then each row's values
 * as an object array. Each array is wrapped in a DataLayerReaderRow that refers back to this
 * reader. Instances are created only through Load. Column names are matched exactly first and then
 * case-insensitively. Dispose does nothing because no reader or connection is held.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace SBO.DataAccess
{
    /// <summary>All rows of a query, read at once, so the connection is closed when the reader is handed out.</summary>
    public class DataLayerReader : IDataLayerReader
    {
        private readonly List<IDataLayerReaderRow> _rows = new List<IDataLayerReaderRow>();

        private DataLayerReader(IDataReader reader)
        {
            ColumnNames = new string[reader.FieldCount];
            ColumnTypes = new Type[reader.FieldCount];
            for (var i = 0; i < reader.FieldCount; i++)
            {
                ColumnNames[i] = reader.GetName(i);
                ColumnTypes[i] = reader.GetFieldType(i);
            }

            while (reader.Read())
            {
                var values = new object[reader.FieldCount];
                // GetValues fills a fresh array with every column's value, with database NULL as
                // DBNull. A new array per row keeps rows from sharing storage.
                reader.GetValues(values);
                _rows.Add(new DataLayerReaderRow(this, values));
            }
        }

        internal string[] ColumnNames { get; }

        internal Type[] ColumnTypes { get; }

        public IEnumerable<IDataLayerReaderRow> Rows => _rows;

        public bool HasRows => _rows.Count > 0;

        public int ColumnCount => ColumnNames.Length;

        /// <summary>Reads all rows of a data reader.</summary>
        internal static DataLayerReader Load(IDataReader reader)
        {
            return new DataLayerReader(reader);
        }

        internal int GetColumnIndex(string columnName)
        {
            var index = Array.IndexOf(ColumnNames, columnName);
            if (index < 0)
            {
                // An exact match is preferred, so with columns "Code" and "CODE", asking for
                // "CODE" finds the second. Only when nothing matches exactly does the first
                // case-insensitive match count.
                index = Array.FindIndex(ColumnNames, name => string.Equals(name, columnName, StringComparison.OrdinalIgnoreCase));
            }

            if (index < 0)
            {
                // An unknown name throws and lists all columns, for example "The result has no
                // column Qty (columns: ItemCode, Quantity)".
                throw new IndexOutOfRangeException("The result has no column " + columnName + " (columns: " + string.Join(", ", ColumnNames) + ")");
            }

            return index;
        }

        public void Dispose()
        {
        }
    }
}
