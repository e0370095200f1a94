/*
 * Carries the OpenObject list for one CardCode in one Database, in the
 * IResponseDatabaseCardCodeObject shape shared with TimelineResponse and TopTrackingResponse.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using System.Collections.Generic;

    public class OpenObjectResponse : IResponseDatabaseCardCodeObject
    {
        public string Database { get; set; }

        public string CardCode { get; set; }


        public List<OpenObject> OpenObjects { get; set; }

        /// <summary>
        /// Order is database, cardCode, list; the list is stored uncopied.
        /// </summary>
        public OpenObjectResponse(string database, string cardCode, List<OpenObject> openObjects)
        {
            this.Database = database;
            this.CardCode = cardCode;
            this.OpenObjects = openObjects;
        }

        public OpenObjectResponse()
        {
        }
    }
}
