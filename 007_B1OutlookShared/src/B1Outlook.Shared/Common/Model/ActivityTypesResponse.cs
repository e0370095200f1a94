/*
 * Wraps a list of ActivityType items; the constructor stores the caller's list reference, not a
 * copy, and the parameterless one leaves it null.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class ActivityTypesResponse
    {
        public List<ActivityType> ActivityTypes { get; set; }

        public ActivityTypesResponse(List<ActivityType> activityTypes)
        {
            ActivityTypes = activityTypes;
        }

        public ActivityTypesResponse()
        {
        }
    }
}
