/*
 * Gives access to just the first row of a reader; when the query returned no rows, every getter
 * answers the empty value instead.
 */
using System;

namespace SBO.DataAccess
{
    public class DataLayerRecord : IDataLayerRecord
    {
        private readonly IDataLayerReaderRow _row;

        /// <summary>The first row of the reader, if it has one.</summary>
        public DataLayerRecord(IDataLayerReader reader)
        {
            // Breaking after the first item takes at most one row; with no rows _row stays null
            // and HasRow is false.
            foreach (var row in reader.Rows)
            {
                _row = row;
                break;
            }
        }

        public bool HasRow => _row != null;

        public string GetValueAsString(string columnName) => HasRow ? _row.GetValueAsString(columnName) : string.Empty;
        public int GetValueAsInteger(string columnName) => HasRow ? _row.GetValueAsInteger(columnName) : 0;
        public double GetValueAsDouble(string columnName) => HasRow ? _row.GetValueAsDouble(columnName) : 0;
        public decimal GetValueAsDecimal(string columnName) => HasRow ? _row.GetValueAsDecimal(columnName) : 0;
        public DateTime GetValueAsDateTime(string columnName) => HasRow ? _row.GetValueAsDateTime(columnName) : DateTime.MinValue;
        public bool GetValueAsBoolean(string columnName) => HasRow && _row.GetValueAsBoolean(columnName);

        /// <summary>
        /// Does nothing: the reader passed to the constructor is not disposed here.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
