/*
 * Asks for business partner valid values from the listed databases. TransferType is fixed to
 * TransferBusinessPartnerValidValues, the same tag that the matching response and
 * BusinesPartnerValidValues carry.
 */
using System.Collections.Generic;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class BusinessPartnerValidValuesRequest : IDatabaseRequest
    {
        public TransferDataType TransferType { get; set; }
        public List<string> DatabasesToGetDataFrom { get; set; }

        public BusinessPartnerValidValuesRequest(List<string> databasesToGetDataFrom) : this()
        {
            DatabasesToGetDataFrom = databasesToGetDataFrom;
        }

        public BusinessPartnerValidValuesRequest()
        {
            TransferType = TransferDataType.TransferBusinessPartnerValidValues;
        }
    }
}
