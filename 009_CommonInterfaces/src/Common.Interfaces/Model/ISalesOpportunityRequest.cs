/*
 * Extends ISingleDatabaseRequest with its own DatabaseToWorkWith and one sales opportunity
 * transport object.
 */
using Common.Model;

namespace Common.Interfaces.Model
{
    public interface ISalesOpportunityRequest : ISingleDatabaseRequest
    {
        string DatabaseToWorkWith { get; set; }
        ISalesOpportunityTransportObject SalesOpportunityTransportObject { get; set; }
    }
}
