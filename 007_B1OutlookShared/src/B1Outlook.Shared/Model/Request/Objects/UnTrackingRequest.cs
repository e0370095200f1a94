/*
 * Identifies a single tracking entry by its code within a database, unlike UnTrackAllRequest,
 * which works by email GUID.
 */
namespace B1Outlook.Shared.Model.Request.Objects
{
    public class UnTrackingRequest
    {
        public string Database { get; set; }
        public string TrackingCode { get; set; }

        public UnTrackingRequest(string database, string trackingCode)
        {
            Database = database;
            TrackingCode = trackingCode;
        }

        public UnTrackingRequest()
        {
        }
    }
}
