/*
 * Carries a list of ContactInformation together with the Code, DataBase and
 * CallBackIdentificationObject shared by the IResponse classes here, and also derives from B1Data.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using System.Collections.Generic;

    using B1Outlook.Shared.Model.Shared;

    public class ContactInformationResponse : B1Data, IResponse
    {
        public string Code { get; set; }

        public string DataBase { get; set; }

        public CallBackIdentificationObject CallBackIdentificationObject { get; set; }

        public List<ContactInformation> Contacts { get; set; }

        /// <summary>
        /// Keeps the contacts list reference as given; the empty constructor leaves Contacts null
        /// rather than empty.
        /// </summary>
        public ContactInformationResponse(string code, string dataBase,CallBackIdentificationObject callBackIdentificationObject, List<ContactInformation> contacts)
        {
            this.Code = code;
            this.DataBase = dataBase;
            this.CallBackIdentificationObject = callBackIdentificationObject;
            this.Contacts = contacts;
        }

        public ContactInformationResponse()
        {
        }
    }
}
