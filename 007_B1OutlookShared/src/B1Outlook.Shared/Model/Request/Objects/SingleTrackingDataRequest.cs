/*
 * Identifies one tracking entry by code and database name; the constructor takes the tracking code
 * before the database.
 */
namespace B1Outlook.Shared.Model.Request.Objects {
    public class SingleTrackingDataRequest {
        public string TrackingCode { get; set; }
        public string Database { get; set; }

        public SingleTrackingDataRequest(string trackingCode, string database)
        {
            TrackingCode = trackingCode;
            Database = database;
        }

        public SingleTrackingDataRequest() {}
    }
}
