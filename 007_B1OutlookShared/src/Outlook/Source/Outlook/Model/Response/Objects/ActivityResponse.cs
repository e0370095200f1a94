/*
 * Wraps a list of B1ActivityForSalesOpportunity items in Activities; the empty constructor leaves
 * it null, and the other keeps the caller's list reference uncopied.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using System.Collections.Generic;

    using B1Outlook.Shared.Model.Shared;
    public class ActivityResponse
    {
        public List<B1ActivityForSalesOpportunity> Activities { get; set; }

        public ActivityResponse(List<B1ActivityForSalesOpportunity> activities)
        {
            this.Activities = activities;
        }

        public ActivityResponse()
        {
        }
    }
}
