using System.Collections.Generic;

namespace SBO.DataAccess
{
    /// <summary>Reads and writes one SAP company database through its provider (MSSQL or HANA).</summary>
    public interface IDataLayerInstance
    {
        IDataLayerProvider Provider { get; }

        IDataLayerReader GetRecords(IDataLayerCommand command, QueryParsingOptions options = QueryParsingOptions.None);
        IDataLayerReader GetRecords(string sql, QueryParsingOptions options = QueryParsingOptions.None);
        IDataLayerRecord GetRecord(IDataLayerCommand command, QueryParsingOptions options = QueryParsingOptions.None);
        IDataLayerRecord GetRecord(string sql, QueryParsingOptions options = QueryParsingOptions.None);
        void ExecuteCommand(IDataLayerCommand command);

        /// <summary>The first column of the first row (0 when there is no row).</summary>
        int GetValueAsInteger(IDataLayerCommand command, QueryParsingOptions options = QueryParsingOptions.None);
        int GetValueAsInteger(string sql, QueryParsingOptions options = QueryParsingOptions.None);
        string GetValueAsString(IDataLayerCommand command, QueryParsingOptions options = QueryParsingOptions.None);
        string GetValueAsString(string sql, QueryParsingOptions options = QueryParsingOptions.None);
        decimal GetValueAsDecimal(IDataLayerCommand command, QueryParsingOptions options = QueryParsingOptions.None);
        bool GetValueAsBoolean(string sql, QueryParsingOptions options = QueryParsingOptions.None);

        /// <summary>The first column of every row.</summary>
        List<int> GetListOfIntegers(IDataLayerCommand command);
        List<string> GetListOfStrings(string sql);
    }
}
