/*
 * Returns one ServiceCallValidValues entry per queried database. It carries the same tag as the
 * request, so direction is not encoded in TransferType.
 */
using System.Collections.Generic;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class ServiceCallValidValuesResponse : IDataResponse
    {
        public List<ServiceCallValidValues> ServiceCallValidValues { get; set; }

        public TransferDataType TransferType { get; set; }

        public ServiceCallValidValuesResponse(List<ServiceCallValidValues> serviceCallValidValues) : this()
        {
            ServiceCallValidValues = serviceCallValidValues;
        }

        public ServiceCallValidValuesResponse()
        {
            TransferType = TransferDataType.ServiceCallValidValues;
        }
    }
}
