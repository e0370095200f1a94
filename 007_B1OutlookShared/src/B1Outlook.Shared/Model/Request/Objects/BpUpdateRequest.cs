/*
 * Pairs a business partner transport object with the database it targets and a callback
 * identification object, for an update.
 */
using B1Outlook.Shared.Model.Shared;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class BpUpdateRequest {
        public string DataBase { get; set; }
        public BusinessPartnerTransportObject BusinessPartnerTransportObject { get; set; }
        public CallBackIdentificationObject CallBackIdentificationObject { get; set; }

        /// <summary>
        /// Stores the arguments as given; nothing is checked, so a null partner object reaches its
        /// property unchanged.
        /// </summary>
        public BpUpdateRequest(string dataBase, BusinessPartnerTransportObject businessPartnerTransportObject, CallBackIdentificationObject callBackIdentificationObject)
        {
            DataBase = dataBase;
            BusinessPartnerTransportObject = businessPartnerTransportObject;
            CallBackIdentificationObject = callBackIdentificationObject;
        }

        public BpUpdateRequest() {}
    }
}
