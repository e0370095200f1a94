/*
 * Wraps a new business partner's transport object with the target database and a callback
 * identification object, for a creation request.
 */
using System;
using B1Outlook.Shared.Model.Shared;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class NewBusinessPartnerRequest {
        public String DataBase { get; set; }
        public BusinessPartnerTransportObject BusinessPartnerTransportObject { get; set; }
        public CallBackIdentificationObject CallBackIdentificationObject { get; set; }

        /// <summary>
        /// Assigns the three arguments unchecked; DataBase is declared as String, which is the same
        /// type as the string parameter.
        /// </summary>
        public NewBusinessPartnerRequest(string dataBase, BusinessPartnerTransportObject businessPartnerTransportObject, CallBackIdentificationObject callBackIdentificationObject)
        {
            DataBase = dataBase;
            BusinessPartnerTransportObject = businessPartnerTransportObject;
            CallBackIdentificationObject = callBackIdentificationObject;
        }

        public NewBusinessPartnerRequest() {}
    }
}
