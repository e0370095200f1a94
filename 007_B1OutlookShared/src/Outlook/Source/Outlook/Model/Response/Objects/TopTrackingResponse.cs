/*
 * Carries AllTrackedResponse records for one CardCode in one Database, sharing the
 * IResponseDatabaseCardCodeObject shape with OpenObjectResponse and TimelineResponse.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using System.Collections.Generic;

    public class TopTrackingResponse : IResponseDatabaseCardCodeObject
    {
        public string Database { get; set; }

        public string CardCode { get; set; }

        public List<AllTrackedResponse> AllTrackedResponses { get; set; }

        /// <summary>
        /// Order is database, cardCode, list; the list is kept as given.
        /// </summary>
        public TopTrackingResponse(string database, string cardCode, List<AllTrackedResponse> allTrackedResponses)
        {
            this.Database = database;

            this.CardCode = cardCode;

            this.AllTrackedResponses = allTrackedResponses;
        }

        public TopTrackingResponse()
        {
        }
    }
}
