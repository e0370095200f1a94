/*
 * Wraps a list of ActivityType items in ActivityTypes; the empty constructor leaves it null, and
 * the other keeps the caller's list reference uncopied.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using System.Collections.Generic;

    using B1Outlook.Shared.Model.Shared;

    public class ActivityTypesResponse
    {
        public List<ActivityType> ActivityTypes { get; set; }

        public ActivityTypesResponse(List<ActivityType> activityTypes)
        {
            this.ActivityTypes = activityTypes;
        }

        public ActivityTypesResponse()
        {
        }
    }
}
