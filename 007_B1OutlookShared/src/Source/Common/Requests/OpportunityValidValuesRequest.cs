/*
 * Asks several databases at once for opportunity lookup lists. It uses the same TransferType value
 * as the response and the per-database payload.
 */
using System.Collections.Generic;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class OpportunityValidValuesRequest : IDatabaseRequest
    {
        public TransferDataType TransferType { get; set; }

        public List<string> DatabasesToGetDataFrom { get; set; }

        public OpportunityValidValuesRequest(List<string> databasesToGetDataFrom) : this()
        {
            DatabasesToGetDataFrom = databasesToGetDataFrom;
        }

        public OpportunityValidValuesRequest()
        {
            TransferType = TransferDataType.OpportunityValidValues;
        }
    }
}
