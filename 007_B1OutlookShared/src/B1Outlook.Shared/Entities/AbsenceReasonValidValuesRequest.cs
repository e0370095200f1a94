/*
 * Declares the shared message contracts. Each request, response and data item carries a
 * TransferDataType tag. Requests name either one target database or a list of databases to read
 * from.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public interface ISingleDatabaseRequest : IRequest
    {
        string DatabaseToWorkWith { get; set; }
    }

    public interface IDatabaseRequest : IRequest
    {
        List<string> DatabasesToGetDataFrom { get; set; }
    }

    public interface IRequest
    {
        TransferDataType TransferType { get; set; }
    }

    public interface IDataResponse
    {
        TransferDataType TransferType { get; set; }
    }

    public interface IData
    {
        string Database { get; set; }
        TransferDataType TransferType { get; set; }
    }
}
