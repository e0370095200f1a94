/*
 * Pairs a service call's transport object with its target database for an update; there is no
 * callback identification object.
 */
using B1Outlook.Shared.Model.Shared;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class UpdateServiceCallRequest {
        public string DataBase { get; set; }
        public ServiceCallTransportObject ServiceCallTransportObject { get; set; }

        public UpdateServiceCallRequest(string dataBase,
            ServiceCallTransportObject serviceCallTransportObject)
        {
            DataBase = dataBase;
            ServiceCallTransportObject = serviceCallTransportObject;
        }

        public UpdateServiceCallRequest() {}
    }
}
