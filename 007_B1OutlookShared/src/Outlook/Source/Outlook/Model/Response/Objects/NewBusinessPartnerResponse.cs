/*
 * Holds a Code, a DataBase and a CallBackIdentificationObject, the shape shared by the IResponse
 * classes here.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using B1Outlook.Shared.Model.Shared;
    public class NewBusinessPartnerResponse : IResponse
    {
        public string DataBase { get; set; }

        public string Code { get; set; }

        public CallBackIdentificationObject CallBackIdentificationObject { get; set; }

        /// <summary>
        /// Takes dataBase before code, the reverse of several sibling responses; both are strings,
        /// so a swap compiles.
        /// </summary>
        public NewBusinessPartnerResponse(string dataBase, string code, CallBackIdentificationObject callBackIdentificationObject)
        {
            this.DataBase = dataBase;
            this.Code = code;
            this.CallBackIdentificationObject = callBackIdentificationObject;
        }
        public NewBusinessPartnerResponse()
        {
        }
    }
}
