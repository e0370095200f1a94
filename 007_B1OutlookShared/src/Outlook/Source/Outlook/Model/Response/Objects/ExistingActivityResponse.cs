/*
 * Pairs a Database name with a list of ActivityTransportObject items and a
 * CallBackIdentificationObject. Unlike the sales opportunity and service call Existing responses,
 * it holds a list rather than a single object.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using System.Collections.Generic;

    using B1Outlook.Shared.Model.Shared;

    public class ExistingActivityResponse
    {
        public string Database { get; set; }


        public List<ActivityTransportObject> ActivityTransportObjects { get; set; }

        public CallBackIdentificationObject CallBackIdentificationObject { get; set; }

        /// <summary>
        /// Argument order is database, list, callback object; the list reference is stored without
        /// copying.
        /// </summary>
        public ExistingActivityResponse(string database, List<ActivityTransportObject> activityTransportObjects, CallBackIdentificationObject callBackIdentificationObject)
        {
            this.Database = database;
   
            this.ActivityTransportObjects = activityTransportObjects;

            this.CallBackIdentificationObject = callBackIdentificationObject;
        }

        public ExistingActivityResponse()
        {
        }
    }
}
