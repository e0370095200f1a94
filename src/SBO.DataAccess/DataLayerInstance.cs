/*
 * Offers query helpers over one IDataLayerProvider. The helpers return full result sets or a
 * single record, run a command without results, read the first column of the first row as a
 * scalar, or list the first column of every row. Each string overload wraps its SQL in a
 * DataLayerCommand, and every read goes through GetRecords, so the provider loads the whole result
 * before a helper picks values. When the query yields no rows, the scalar helpers return 0, an
 * empty string or false.
 */
using System.Collections.Generic;
using System.Linq;

namespace SBO.DataAccess
{
    public class DataLayerInstance : IDataLayerInstance
    {
        public DataLayerInstance(IDataLayerProvider provider)
        {
            Provider = provider;
        }

        public IDataLayerProvider Provider { get; }

        public IDataLayerReader GetRecords(IDataLayerCommand command, QueryParsingOptions options = QueryParsingOptions.None)
        {
            return Provider.GetRecords(command, options);
        }

        public IDataLayerReader GetRecords(string sql, QueryParsingOptions options = QueryParsingOptions.None)
        {
            return GetRecords(new DataLayerCommand(sql), options);
        }

        public IDataLayerRecord GetRecord(IDataLayerCommand command, QueryParsingOptions options = QueryParsingOptions.None)
        {
            // Wraps the full result set. Which row DataLayerRecord exposes is decided by that
            // class.
            return new DataLayerRecord(GetRecords(command, options));
        }

        public IDataLayerRecord GetRecord(string sql, QueryParsingOptions options = QueryParsingOptions.None)
        {
            return GetRecord(new DataLayerCommand(sql), options);
        }

        /// <summary>
        /// Always passes QueryParsingOptions.None, because no overload of this method takes
        /// options.
        /// </summary>
        public void ExecuteCommand(IDataLayerCommand command)
        {
            Provider.ExecuteCommand(command, QueryParsingOptions.None);
        }

        public int GetValueAsInteger(IDataLayerCommand command, QueryParsingOptions options = QueryParsingOptions.None)
        {
            var row = GetFirstRow(command, options);
            // No row gives 0. With rows, only the first column of the first row is read and the
            // rest are ignored.
            return row == null ? 0 : row.GetValueAsInteger(0);
        }

        public int GetValueAsInteger(string sql, QueryParsingOptions options = QueryParsingOptions.None)
        {
            return GetValueAsInteger(new DataLayerCommand(sql), options);
        }

        public string GetValueAsString(IDataLayerCommand command, QueryParsingOptions options = QueryParsingOptions.None)
        {
            var row = GetFirstRow(command, options);
            // No row gives an empty string rather than null.
            return row == null ? string.Empty : row.GetValueAsString(0);
        }

        public string GetValueAsString(string sql, QueryParsingOptions options = QueryParsingOptions.None)
        {
            return GetValueAsString(new DataLayerCommand(sql), options);
        }

        public decimal GetValueAsDecimal(IDataLayerCommand command, QueryParsingOptions options = QueryParsingOptions.None)
        {
            var row = GetFirstRow(command, options);
            return row == null ? 0 : row.GetValueAsDecimal(0);
        }

        public bool GetValueAsBoolean(string sql, QueryParsingOptions options = QueryParsingOptions.None)
        {
            var row = GetFirstRow(new DataLayerCommand(sql), options);
            // No row gives false.
            return row != null && row.GetValueAsBoolean(0);
        }

        public List<int> GetListOfIntegers(IDataLayerCommand command)
        {
            // Runs with QueryParsingOptions.None and takes the first column of each row in result
            // order. No rows gives an empty list.
            return GetRecords(command).Rows.Select(row => row.GetValueAsInteger(0)).ToList();
        }

        public List<string> GetListOfStrings(string sql)
        {
            return GetRecords(sql).Rows.Select(row => row.GetValueAsString(0)).ToList();
        }

        private IDataLayerReaderRow GetFirstRow(IDataLayerCommand command, QueryParsingOptions options)
        {
            // Loads the whole result, then takes the first row, or null when there is none.
            return GetRecords(command, options).Rows.FirstOrDefault();
        }
    }
}
