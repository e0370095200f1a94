/*
 * Defines a query's rows, whether there are any, and their column count; disposable.
 */
using System;
using System.Collections.Generic;

namespace SBO.DataAccess
{
    /// <summary>The rows a query returned.</summary>
    public interface IDataLayerReader : IDisposable
    {
        IEnumerable<IDataLayerReaderRow> Rows { get; }
        bool HasRows { get; }
        int ColumnCount { get; }
    }
}
