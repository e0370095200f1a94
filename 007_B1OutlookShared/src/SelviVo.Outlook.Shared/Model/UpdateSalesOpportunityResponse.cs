/*
 * Reports a sales opportunity update, tagged ObjectType.SalesOpportunity. The two-argument
 * constructor chains for that tag and sets DisplayCode equal to Code, so a caller that needs a
 * different display text must assign it afterwards.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class UpdateSalesOpportunityResponse : IResponse
    {
        public string DisplayCode { get; set; }
        public string Database { get; set; }
        public ObjectType ObjectType { get; set; }
        public string Code { get; set; }

        public UpdateSalesOpportunityResponse(string database, string code)
            : this()
        {
            Database = database;
            Code = code;
            DisplayCode = code;
        }

        public UpdateSalesOpportunityResponse()
        {
            ObjectType = ObjectType.SalesOpportunity;
        }
    }
}
