/*
 * Returns one OpportunityValidValues entry per queried database. Its tag matches the request's, so
 * the receiver has to tell request and response apart by their contents or type.
 */
using System.Collections.Generic;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class OpportunityValidValuesResponse : IDataResponse
    {
        public List<OpportunityValidValues> OpportunityValidValues { get; set; }

        public TransferDataType TransferType { get; set; }

        public OpportunityValidValuesResponse(List<OpportunityValidValues> opportunityValidValues) : this()
        {
            OpportunityValidValues = opportunityValidValues;
        }

        public OpportunityValidValuesResponse()
        {
            TransferType = TransferDataType.OpportunityValidValues;
        }
    }
}
