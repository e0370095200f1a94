/*
 * Reports a service call update, tagged ObjectType.ServiceCall. The arguments come code first,
 * then database, and the code is also copied into DisplayCode.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class UpdateServiceCallResponse : IResponse
    {
        public string Code { get; set; }
        public string DisplayCode { get; set; }
        public string Database { get; set; }
        public ObjectType ObjectType { get; set; }

        public UpdateServiceCallResponse(string code, string database)
            : this()
        {
            Code = code;
            DisplayCode = code;
            Database = database;
        }

        public UpdateServiceCallResponse()
        {
            ObjectType = ObjectType.ServiceCall;
        }
    }
}
