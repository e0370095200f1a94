/*
 * Extends ISingleDatabaseRequest with a service call transport object; AddServiceCallController
 * forwards the whole request.
 */
using Common.Model;

namespace Common.Interfaces.Model
{
    public interface INewServiceCallRequest : ISingleDatabaseRequest
    {
        IServiceCallTransportObject ServiceCallTransportObject { get; set; }
    }
}
