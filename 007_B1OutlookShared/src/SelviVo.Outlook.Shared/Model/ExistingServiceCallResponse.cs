/*
 * Returns a service call with its database name. Neither constructor sets a tag or any default, so
 * an empty instance has both properties null.
 */
namespace Common.Model
{
    public class ExistingServiceCallResponse
    {
        public string Database { get; set; }
        public ServiceCallTransportObject ServiceCallTransportObject { get; set; }

        public ExistingServiceCallResponse(string database, ServiceCallTransportObject serviceCallTransportObject)
        {
            Database = database;
            ServiceCallTransportObject = serviceCallTransportObject;
        }
        
        public ExistingServiceCallResponse()
        {

        }
    }
}
