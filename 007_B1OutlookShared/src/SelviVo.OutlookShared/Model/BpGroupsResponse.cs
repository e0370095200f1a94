/*
 * Wraps a list of business partner groups; the parameterless constructor leaves the list null.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class BpGroupsResponse 
    {
        public List<BpGroup> BpGroups { get; set; }

        public BpGroupsResponse(List<BpGroup> bpGroups)
        {
            BpGroups = bpGroups;
        }

        public BpGroupsResponse()
        {

        }
    }
}
