/*
 * Asks one database to update a service call from its transport object.
 */
using Common.Model;

namespace Common.Interfaces.Model
{
    public interface IUpdateServiceCallRequest : ISingleDatabaseRequest
    {
        IServiceCallTransportObject ServiceCallTransportObject { get; set; }
    }
}
