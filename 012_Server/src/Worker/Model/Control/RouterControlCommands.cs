/*
 * Declares generic get, add, update and delete contracts for single database items, each taking a
 * HeaderPacket and a typed request. TIn is contravariant and TOut covariant. Add and Update accept
 * only requests that are both ISingleDatabaseRequest and IRequest.
 */
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;

namespace ServerComponent.Worker.Model
{
    /// <summary>
    /// Will get a single item from the database.
    /// </summary>
    public interface IDataGetController<in TIn, out TOut>
    {
        TOut Get(HeaderPacket header, TIn request);
    }

    public interface IDataAddController<in TIn, out TOut> where TIn : ISingleDatabaseRequest, IRequest
    {
        TOut Add(HeaderPacket header, TIn request);
    }

    public interface IDataUpdateController<in TIn, out TOut> where TIn : ISingleDatabaseRequest, IRequest
    {
        TOut Update(HeaderPacket header, TIn request);
    }

    public interface IDataDeleteController<in TIn, out TOut>
    {
        DiApiCallResult Delete(HeaderPacket header, TIn request);
    }
}
