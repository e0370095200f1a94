/*
 * Returns a list of BusinesPartnerValidValues entries, each with its own database name, under the
 * same TransferBusinessPartnerValidValues tag the request uses. The parameterless constructor sets
 * the tag, and the other constructor chains to it.
 */
using System.Collections.Generic;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class BusinessPartnerValidValuesResponse : IDataResponse
    {
        public List<BusinesPartnerValidValues> BusinesPartnerValidValues { get; set; }
        public TransferDataType TransferType { get; set; }

        public BusinessPartnerValidValuesResponse(List<BusinesPartnerValidValues> businesPartnerValidValues) : this()
        {
            BusinesPartnerValidValues = businesPartnerValidValues;
        }

        public BusinessPartnerValidValuesResponse()
        {
            TransferType = TransferDataType.TransferBusinessPartnerValidValues;
        }
    }
}
