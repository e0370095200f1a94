/*
 * Wraps a list of sales-opportunity activities. The parameterless constructor leaves Activities
 * null, so readers must allow for that.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class ActivityResponse
    {
        public ActivityResponse(List<B1ActivityForSalesOpportunity> activities)
        {
            this.Activities = activities;
        }

        public ActivityResponse()
        {
        }

        public List<B1ActivityForSalesOpportunity> Activities { get; set; }
    }
}
