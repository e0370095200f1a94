/*
 * Has the same three properties and constructor order as the server-side existing-activity
 * request, with activity details, database and callback identification object.
 */
using B1Outlook.Shared.Model.Shared;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class ExistingActivityRequest {
        public string Database { get; set; }
        public ActivityRequestInfo ActivityRequestInfo { get; set; }
        public CallBackIdentificationObject CallBackIdentificationObject { get; set; }

        /// <summary>
        /// Assigns the arguments directly, with no checks.
        /// </summary>
        public ExistingActivityRequest(string database, ActivityRequestInfo activityRequestInfo,
            CallBackIdentificationObject callBackIdentificationObject)
        {
            Database = database;
            ActivityRequestInfo = activityRequestInfo;
            CallBackIdentificationObject = callBackIdentificationObject;
        }

        public ExistingActivityRequest() {}
    }
}
