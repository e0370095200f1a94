/*
 * Asks one database to stop tracking by one tracking code.
 */
using Common.Model;

namespace Common.Interfaces.Model
{
    public interface IUnTrackingRequest : ISingleDatabaseRequest
    {
        string TrackingCode { get; set; }
    }
}
