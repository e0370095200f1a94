/*
 * Wraps a list of B1SalesStage items in B1SalesStages; the empty constructor leaves it null, and
 * the other keeps the caller's list reference.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using System.Collections.Generic;

    using B1Outlook.Shared.Model.Shared;

    public class B1SalesStageResponse
    {
        public List<B1SalesStage> B1SalesStages { get; set; }

        public B1SalesStageResponse(List<B1SalesStage> b1SalesStages)
        {
            this.B1SalesStages = b1SalesStages;
        }

        public B1SalesStageResponse()
        {
        }
    }
}
