/*
 * Holds a business partner's Code with a DataBase and a CallBackIdentificationObject, the shape
 * shared by the IResponse classes here.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using B1Outlook.Shared.Model.Shared;

    public class UpdateBusinessPartnerResponse : IResponse
    {
        public string Code { get; set; }

        public string DataBase { get; set; }

        public CallBackIdentificationObject CallBackIdentificationObject { get; set; }

        /// <summary>
        /// Order is code, then dataBase; both are strings, so a swapped call compiles unnoticed.
        /// </summary>
        public UpdateBusinessPartnerResponse(string code, string dataBase, CallBackIdentificationObject callBackIdentificationObject)
        {
            this.Code = code;
            this.DataBase = dataBase;
            this.CallBackIdentificationObject = callBackIdentificationObject;
        }

        public UpdateBusinessPartnerResponse()
        {

        }
    }
}
