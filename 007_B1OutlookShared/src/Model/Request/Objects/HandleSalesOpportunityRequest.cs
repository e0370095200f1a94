/*
 * Wraps a sales opportunity transport object with its target database and a callback
 * identification object, as a single request.
 */
using B1Outlook.Shared.Model.Shared;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class HandleSalesOpportunityRequest {
        public string DataBase { get; set; }
        public SalesOpportunityTransportObject SalesOpportunityTransportObject { get; set; }
        public CallBackIdentificationObject CallBackIdentificationObject { get; set; }

        /// <summary>
        /// Stores the three arguments as given; nothing is validated or copied.
        /// </summary>
        public HandleSalesOpportunityRequest(string dataBase, SalesOpportunityTransportObject salesOpportunityTransportObject, CallBackIdentificationObject callBackIdentificationObject) {
            DataBase = dataBase;
            SalesOpportunityTransportObject = salesOpportunityTransportObject;
            CallBackIdentificationObject = callBackIdentificationObject;
        }

        public HandleSalesOpportunityRequest() {}
    }
}
