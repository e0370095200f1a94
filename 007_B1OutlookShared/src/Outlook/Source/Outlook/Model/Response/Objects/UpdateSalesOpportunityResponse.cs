/*
 * Holds a sales opportunity's Code with a DataBase and a CallBackIdentificationObject, the shape
 * shared by the IResponse classes here.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using B1Outlook.Shared.Model.Shared;

    public class UpdateSalesOpportunityResponse : IResponse
    {
        public string DataBase { get; set; }

        public string Code { get; set; }

        public CallBackIdentificationObject CallBackIdentificationObject { get; set; }

        /// <summary>
        /// Takes database before code, the reverse of UpdateActivityResponse; both are strings, so
        /// a swap compiles.
        /// </summary>
        public UpdateSalesOpportunityResponse(string database, string code, CallBackIdentificationObject callBackIdentificationObject)
        {
            this.DataBase = database;
            this.Code = code;
            this.CallBackIdentificationObject = callBackIdentificationObject;
        }

        public UpdateSalesOpportunityResponse()
        {
        }
    }
}
