/*
 * Asks one database to stop all tracking tied to one email GUID.
 */
using Common.Model;

namespace Common.Interfaces.Model
{
    public interface IUnTrackAllRequest : ISingleDatabaseRequest
    {
        string EmailGuid { get; set; }
    }
}
