/*
 * Pairs a Database name with one ServiceCallTransportObject and a CallBackIdentificationObject;
 * the empty constructor leaves both objects null.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using B1Outlook.Shared.Model.Shared;
    public class ExistingServiceCallResponse
    {
        public string Database { get; set; }

        public ServiceCallTransportObject ServiceCallTransportObject { get; set; }

        public CallBackIdentificationObject CallBackIdentificationObject { get; set; }

        public ExistingServiceCallResponse(string database, ServiceCallTransportObject serviceCallTransportObject, CallBackIdentificationObject callBackIdentificationObject)
        {
            this.Database = database;
            // Both objects are stored as given, with no null check, so null arguments remain null.
            this.ServiceCallTransportObject = serviceCallTransportObject;this.CallBackIdentificationObject = callBackIdentificationObject;
        }
        public ExistingServiceCallResponse()
        {
        }
    }

}
