/*
 * Holds one activity linked to a sales opportunity: its code, action, details and an opportunity
 * line number that no constructor sets.
 */
using Common.Mappers;
using System;

namespace Common.Model
{
    public class B1ActivityForSalesOpportunity
    {
        public B1ActivityForSalesOpportunity(string code, string action, string details)
        {
            Code = code;
            Action = action;
            Details = details;
        }

        public B1ActivityForSalesOpportunity()
        {
        }

        public string Action { get; set; }

        public string Code { get; set; }

        public string Details { get; set; }

        public string OpportunityLineNumber { get; set; }

        public string Summary
        {
            get
            {
                // Turns the action code into a name through ActivityActionCodeToNameHelper, then
                // appends a space and the details.
                return ActivityActionCodeToNameHelper.GetName(Action) + " " + Details;
            }
        }
    }
}
