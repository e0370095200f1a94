/*
 * Carries a new activity's transport object with its target database and a callback identification
 * object, set through the constructor or property by property.
 */
using B1Outlook.Shared.Model.Shared;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class NewActivityRequest {
        public string DataBase { get; set; }
        public ActivityTransportObject ActivityTransportObject { get; set; }
        public CallBackIdentificationObject CallBackIdentificationObject { get; set; }

        /// <summary>
        /// Assigns each argument directly; nothing is copied, so later changes to the passed
        /// objects show through this request.
        /// </summary>
        public NewActivityRequest(string dataBase, ActivityTransportObject activityTransportObject, CallBackIdentificationObject callBackIdentificationObject)
        {
            DataBase = dataBase;
            ActivityTransportObject = activityTransportObject;
            CallBackIdentificationObject = callBackIdentificationObject;
        }

        public NewActivityRequest() {}
    }
}
