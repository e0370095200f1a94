/*
 * Asks several databases for service-call lookup lists. It shares the ServiceCallValidValues tag
 * with the response and the per-database payload.
 */
using System.Collections.Generic;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class ServiceCallValidValuesRequest : IDatabaseRequest
    {
        public TransferDataType TransferType { get; set; }

        public List<string> DatabasesToGetDataFrom { get; set; }

        public ServiceCallValidValuesRequest(List<string> databasesToGetDataFrom) : this()
        {
            DatabasesToGetDataFrom = databasesToGetDataFrom;
        }

        public ServiceCallValidValuesRequest()
        {
            TransferType = TransferDataType.ServiceCallValidValues;
        }
    }
}
