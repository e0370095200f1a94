/*
 * Like the other IResponse classes here, it carries Code, DataBase and a
 * CallBackIdentificationObject, and it adds a SalesOpportunityTransportObject.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using B1Outlook.Shared.Model.Shared;
    public class NewSalesOpportunityResponse : IResponse
    {
        public string DataBase { get; set; }

        public string Code { get; set; }

        public SalesOpportunityTransportObject SalesOpportunityTransportObject { get; set; }

        public CallBackIdentificationObject CallBackIdentificationObject { get; set; }

        /// <summary>
        /// Order is database, code, transport object, callback object; the two leading strings can
        /// be swapped without a compile error.
        /// </summary>
        public NewSalesOpportunityResponse(string database, string code , SalesOpportunityTransportObject salesOpportunityTransportObject, CallBackIdentificationObject callBackIdentificationObject)
        {
            this.DataBase = database;
            this.Code = code;
            this.SalesOpportunityTransportObject = salesOpportunityTransportObject;
            this.CallBackIdentificationObject = callBackIdentificationObject;
        }

        public NewSalesOpportunityResponse()
        {
        }
    }
}
