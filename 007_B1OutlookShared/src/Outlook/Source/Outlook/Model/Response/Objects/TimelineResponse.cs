/*
 * Carries the Timeline entries for one CardCode in one Database, in the same
 * database-plus-card-code shape as OpenObjectResponse and TopTrackingResponse.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using System.Collections.Generic;

    using B1Outlook.Shared.Model.Shared;

    public class TimelineResponse : IResponseDatabaseCardCodeObject
    {
        public string Database { get; set; }

        public string CardCode { get; set; }

        public List<Timeline> TimelineResponses { get; set; }

        /// <summary>
        /// Keeps the list reference as given; the empty constructor leaves TimelineResponses null.
        /// </summary>
        public TimelineResponse(string database, string cardCode, List<Timeline> timelineResponses)
        {
            this.Database = database;
            this.CardCode = cardCode;
            this.TimelineResponses = timelineResponses;
        }

        public TimelineResponse()
        {
        }
    }
}
