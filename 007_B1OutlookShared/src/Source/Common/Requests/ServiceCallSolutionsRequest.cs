/*
 * Requests service-call solutions from one database, either for a service call number or for a
 * search term. Each constructor fills only one of the two, so the other stays at its default (0 or
 * null); both chain to the constructor that sets the tag.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class ServiceCallSolutionsRequest : IServiceCallSolutionsRequest
    {
        public ServiceCallSolutionsRequest(string database, int serviceCall) : this()
        {
            DatabaseToWorkWith = database;
            ServiceCall = serviceCall;
        }

        public ServiceCallSolutionsRequest(string databaseToWorkWith, string searchTerm) : this()
        {
            DatabaseToWorkWith = databaseToWorkWith;
            SearchTerm = searchTerm;
        }

        public ServiceCallSolutionsRequest()
        {
            TransferType = TransferDataType.GetServiceCallSolutionsRequest;
        }

        #region IRequest Members

        public string DatabaseToWorkWith { get; set; }

        public string SearchTerm { get; set; }

        public int ServiceCall { get; set; }

        public TransferDataType TransferType { get; set; }

        #endregion
    }
}
