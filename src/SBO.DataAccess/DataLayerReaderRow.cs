/*
 * Wraps one result row's values and converts them on request, while column names and types come
 * from the reader that made the row, which also turns a column name into its index. Each
 * name-based getter looks up the index and calls the index-based getter, so all conversion rules
 * live in the index methods. An empty value (null or DBNull) reads as a fixed default instead of
 * being converted. All conversions use the invariant culture, so a value such as 1.5 reads the
 * same under any machine locale.
 */
using System;
using System.Globalization;

namespace SBO.DataAccess
{
    public class DataLayerReaderRow : IDataLayerReaderRow
    {
        private readonly DataLayerReader _reader;
        private readonly object[] _values;

        /// <summary>
        /// The same index is used in values and in the reader's ColumnNames and ColumnTypes, so
        /// they line up only if values keeps the reader's column order.
        /// </summary>
        internal DataLayerReaderRow(DataLayerReader reader, object[] values)
        {
            _reader = reader;
            _values = values;
        }

        public string GetValueAsString(string columnName) => GetValueAsString(_reader.GetColumnIndex(columnName));
        public int GetValueAsInteger(string columnName) => GetValueAsInteger(_reader.GetColumnIndex(columnName));
        public double GetValueAsDouble(string columnName) => GetValueAsDouble(_reader.GetColumnIndex(columnName));
        public decimal GetValueAsDecimal(string columnName) => GetValueAsDecimal(_reader.GetColumnIndex(columnName));
        public DateTime GetValueAsDateTime(string columnName) => GetValueAsDateTime(_reader.GetColumnIndex(columnName));
        public bool GetValueAsBoolean(string columnName) => GetValueAsBoolean(_reader.GetColumnIndex(columnName));

        public string GetValueAsString(int index)
        {
            return IsEmpty(index) ? string.Empty : Convert.ToString(_values[index], CultureInfo.InvariantCulture);
        }

        public int GetValueAsInteger(int index)
        {
            return IsEmpty(index) ? 0 : Convert.ToInt32(_values[index], CultureInfo.InvariantCulture);
        }

        public double GetValueAsDouble(int index)
        {
            return IsEmpty(index) ? 0 : Convert.ToDouble(_values[index], CultureInfo.InvariantCulture);
        }

        public decimal GetValueAsDecimal(int index)
        {
            return IsEmpty(index) ? 0 : Convert.ToDecimal(_values[index], CultureInfo.InvariantCulture);
        }

        public DateTime GetValueAsDateTime(int index)
        {
            return IsEmpty(index) ? DateTime.MinValue : Convert.ToDateTime(_values[index], CultureInfo.InvariantCulture);
        }

        /// <summary>SAP's 'Y'/'N' (also 'T'/'F', "true"/"false", 1/0) as a bool.</summary>
        public bool GetValueAsBoolean(int index)
        {
            if (IsEmpty(index))
            {
                return false;
            }

            // A stored bool is returned as it is, and a string is matched against the true
            // spellings. Anything else is converted to decimal and tested against zero, so 1 and
            // 2.5 read as true and 0 as false.
            switch (_values[index])
            {
                case bool flag:
                    return flag;
                case string text:
                    // Trimming lets padded text such as "Y " match; any other text, "N" or "yes"
                    // included, reads as false.
                    text = text.Trim();
                    return text == "Y" || text == "y" || text == "T" || text == "t" || text == "1" ||
                           string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
                default:
                    return Convert.ToDecimal(_values[index], CultureInfo.InvariantCulture) != 0;
            }
        }

        public DataLayerColumnType GetColumnType(int index)
        {
            // Every integer width maps to Integer, and Single, Double and Decimal map to Double.
            // Anything else, bool included, falls through to String.
            switch (Type.GetTypeCode(_reader.ColumnTypes[index]))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    return DataLayerColumnType.Integer;
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return DataLayerColumnType.Double;
                case TypeCode.DateTime:
                    return DataLayerColumnType.DateTime;
                default:
                    return DataLayerColumnType.String;
            }
        }

        public string GetColumnName(int index)
        {
            return _reader.ColumnNames[index];
        }

        /// <summary>
        /// Both null and DBNull count as empty, so the getters give "", 0, DateTime.MinValue or
        /// false for a NULL column.
        /// </summary>
        private bool IsEmpty(int index)
        {
            return _values[index] == null || _values[index] is DBNull;
        }
    }
}
