/*
 * Wraps a list of B1SalesStage items; the constructor stores the caller's list reference, not a
 * copy, and the parameterless one leaves it null.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class B1SalesStageResponse
    {
        public List<B1SalesStage> B1SalesStages { get; set; }

        public B1SalesStageResponse(List<B1SalesStage> b1SalesStages)
        {
            B1SalesStages = b1SalesStages;
        }

        public B1SalesStageResponse()
        {
        }
    }
}
