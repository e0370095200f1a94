/*
 * Older controller contract, marked obsolete, that adds Add and Update methods taking untyped
 * single-database requests to the typed get contract.
 */
namespace ServerComponent.Worker.Model
{
    using System;

    using Common.Interfaces.Model;
    using Common.Model;

    using Connector.Web.Shared.Model;

    [Obsolete("Split into get, add and update controllers")]
    public interface IDataLegacyAddUpdateController<in TIn, out TOut> : IDataGetController<TIn, TOut>
    {
        IResponse Add(HeaderPacket header, ISingleDatabaseRequest request);
        IResponse Update(HeaderPacket header, ISingleDatabaseRequest request);
    }
}
