/*
 * Status codes; Accepted and Refused share the values 1 and 2 with Success and Error.
 */
namespace Connector.Web.Shared.Model
{
    public enum ResponseStatus
    {
        Success = 1,
        Error = 2
    }
    public enum ServerResponseStatus
    {
        Success = 1,
        Error = 2,
        Accepted = Success,
        Refused = Error,
    }
}
