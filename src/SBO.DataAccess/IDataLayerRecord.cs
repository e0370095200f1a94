using System;

namespace SBO.DataAccess
{
    /// <summary>The first row a query returned, if any; without a row every value reads as empty ("", 0, ...).</summary>
    public interface IDataLayerRecord : IDisposable
    {
        bool HasRow { get; }
        string GetValueAsString(string columnName);
        int GetValueAsInteger(string columnName);
        double GetValueAsDouble(string columnName);
        decimal GetValueAsDecimal(string columnName);
        DateTime GetValueAsDateTime(string columnName);
        bool GetValueAsBoolean(string columnName);
    }
}
