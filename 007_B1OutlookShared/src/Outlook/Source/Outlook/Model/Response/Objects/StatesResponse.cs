/*
 * Wraps a list of State items in States; the empty constructor leaves it null, and the other keeps
 * the caller's list reference.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using System.Collections.Generic;

    using B1Outlook.Shared.Model.Shared;

    public class StatesResponse
    {
        public List<State> States { get; set; }

        public StatesResponse(List<B1Outlook.Shared.Model.Shared.State> states)
        {
            this.States = states;
        }

        public StatesResponse()
        {
        }
    }
}
