/*
 * Groups the tracked items of one business partner in one database, using an AllTrackedResponse
 * for each entry. The list is stored as passed, and the parameterless constructor leaves every
 * property null.
 */
using System.Collections.Generic;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class TopTrackingResponse : IResponseDatabaseCardCodeObject
    {
        public string Database { get; set; }
        public string CardCode { get; set; }
        public List<AllTrackedResponse> AllTrackedResponses { get; set; }

        public TopTrackingResponse(string database, string cardCode, List<AllTrackedResponse> allTrackedResponses)
        {
            Database = database;
            CardCode = cardCode;
            AllTrackedResponses = allTrackedResponses;
        }

        public TopTrackingResponse()
        {
        }
    }
}
