/*
 * Reports a service call by its integer ServiceCallId and its Database; the empty constructor
 * leaves the id at 0.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    public class UpdateServiceCallResponse
    {
        public int ServiceCallId { get; set; }

        public string Database { get; set; }

        public UpdateServiceCallResponse(int serviceCallId, string database)
        {
            this.ServiceCallId = serviceCallId;
            this.Database = database;
        }

        public UpdateServiceCallResponse()
        {
            
        }
    }
}
