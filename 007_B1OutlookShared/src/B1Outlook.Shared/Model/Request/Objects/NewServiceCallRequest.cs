/*
 * Pairs a new service call's transport object with its target database; unlike the activity and
 * contact requests, it has no callback identification object.
 */
using B1Outlook.Shared.Model.Shared;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class NewServiceCallRequest {
        public string DataBase { get; set; }
        public ServiceCallTransportObject ServiceCallTransportObject { get; set; }

        public NewServiceCallRequest(string dataBase, ServiceCallTransportObject serviceCallTransportObject)
        {
            DataBase = dataBase;
            ServiceCallTransportObject = serviceCallTransportObject;
        }

        public NewServiceCallRequest() {}
    }
}
