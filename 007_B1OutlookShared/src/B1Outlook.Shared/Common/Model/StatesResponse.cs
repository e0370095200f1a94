/*
 * Wraps a list of State items; the constructor keeps the caller's list, and the parameterless one
 * leaves it null.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class StatesResponse
    {
        public List<State> States { get; set; }

        public StatesResponse(List<State> states)
        {
            States = states;
        }

        public StatesResponse()
        {
        }
    }
}
