/*
 * Carries an existing activity's transport object for an update, with its target database and a
 * callback identification object; it has the same shape as the new-activity request.
 */
using B1Outlook.Shared.Model.Shared;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class UpdateActivityRequest {
        public string DataBase { get; set; }
        public ActivityTransportObject ActivityTransportObject { get; set; }
        public CallBackIdentificationObject CallBackIdentificationObject { get; set; }

        /// <summary>
        /// Assigns the three arguments directly, with no validation.
        /// </summary>
        public UpdateActivityRequest(string dataBase, ActivityTransportObject activityTransportObject,
            CallBackIdentificationObject callBackIdentificationObject)
        {
            DataBase = dataBase;
            ActivityTransportObject = activityTransportObject;
            CallBackIdentificationObject = callBackIdentificationObject;
        }

        public UpdateActivityRequest() {}
    }
}
