using System;

namespace SBO.DataAccess
{
    /// <summary>
    /// One result row. Columns are found by name (without regard to case) or by index; an empty value (NULL) reads
    /// as "", 0, DateTime.MinValue or false.
    /// </summary>
    public interface IDataLayerReaderRow
    {
        string GetValueAsString(string columnName);
        string GetValueAsString(int index);
        int GetValueAsInteger(string columnName);
        int GetValueAsInteger(int index);
        double GetValueAsDouble(string columnName);
        double GetValueAsDouble(int index);
        decimal GetValueAsDecimal(string columnName);
        decimal GetValueAsDecimal(int index);
        DateTime GetValueAsDateTime(string columnName);
        DateTime GetValueAsDateTime(int index);
        bool GetValueAsBoolean(string columnName);
        bool GetValueAsBoolean(int index);
        DataLayerColumnType GetColumnType(int index);
        string GetColumnName(int index);
    }
}
