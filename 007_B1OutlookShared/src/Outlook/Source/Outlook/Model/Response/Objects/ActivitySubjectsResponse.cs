/*
 * Wraps a list of ActivitySubject items in ActivitySubjects; the empty constructor leaves it null,
 * and the other keeps the caller's list reference without copying it.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using System.Collections.Generic;

    using B1Outlook.Shared.Model.Shared;
    public class ActivitySubjectsResponse
    {
        public List<ActivitySubject> ActivitySubjects { get; set; }

        public ActivitySubjectsResponse(List<ActivitySubject> activitySubjects)
        {
            this.ActivitySubjects = activitySubjects;
        }

        public ActivitySubjectsResponse()
        {
        }
    }
}
