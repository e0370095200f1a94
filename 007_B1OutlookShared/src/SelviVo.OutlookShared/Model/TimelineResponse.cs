/*
 * Returns the timeline entries of one business partner in one database. Neither constructor sets a
 * tag, and the list is stored as passed or left null.
 */
using Common.Interfaces.Model;
using System.Collections.Generic;

namespace Common.Model
{
    public class TimelineResponse : IResponseDatabaseCardCodeObject
    {
        public string Database { get; set; }
        public string CardCode { get; set; }
        public List<Timeline> TimelineResponses { get; set; }

        public TimelineResponse(string database, string cardCode, List<Timeline> timelineResponses)
        {
            Database = database;
            CardCode = cardCode;
            TimelineResponses = timelineResponses;
        }

        public TimelineResponse()
        {
        }
    }
}
