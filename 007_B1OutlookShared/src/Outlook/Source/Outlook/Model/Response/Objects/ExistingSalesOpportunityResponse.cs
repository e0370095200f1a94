/*
 * Pairs a Database name with one SalesOpportunityTransportObject and a
 * CallBackIdentificationObject; the empty constructor leaves both objects null.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using B1Outlook.Shared.Model.Shared;

    public class ExistingSalesOpportunityResponse
    {
        public string Database { get; set; }

        public SalesOpportunityTransportObject SalesOpportunityTransportObject { get; set; }

        public CallBackIdentificationObject CallBackIdentificationObject { get; set; }

        public ExistingSalesOpportunityResponse(string database, SalesOpportunityTransportObject salesOpportunityTransportObject, CallBackIdentificationObject callBackIdentificationObject)
        {
            this.Database = database;
            // Both objects are stored as the references given, with no null check, so null
            // arguments stay null.
            this.SalesOpportunityTransportObject = salesOpportunityTransportObject; this.CallBackIdentificationObject = callBackIdentificationObject;
        }
        public ExistingSalesOpportunityResponse()
        {
        }
    }

}
