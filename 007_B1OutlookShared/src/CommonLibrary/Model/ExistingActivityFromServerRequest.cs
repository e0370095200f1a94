/*
 * Bundles a database name, an activity number wrapped in ActivityRequestInfo and a callback
 * identification object into one request.
 */
using Common.Model;

namespace Common.Model
{
    public class ExistingActivityFromServerRequest
    {
        public string Database { get; set; }
        public ActivityRequestInfo ActivityRequestInfo { get; set; }
        public CallBackIdentificationObject CallBackIdentificationObject { get; set; }
        public ExistingActivityFromServerRequest(string database, ActivityRequestInfo activityRequestInfo, CallBackIdentificationObject callBackIdentificationObject)
        {
            Database = database;
            ActivityRequestInfo = activityRequestInfo;
            CallBackIdentificationObject = callBackIdentificationObject;
        }

        /// <summary>
        /// Leaves all three properties null until they are assigned through their setters.
        /// </summary>
        public ExistingActivityFromServerRequest()
        {
        }
    }
}
