/*
 * Wraps a list of ActivitySubject items; the constructor stores the caller's list reference
 * unchanged, and the parameterless one leaves ActivitySubjects null until set.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class ActivitySubjectsResponse
    {
        public List<ActivitySubject> ActivitySubjects { get; set; }

        public ActivitySubjectsResponse(List<ActivitySubject> activitySubjects)
        {
            ActivitySubjects = activitySubjects;
        }

        public ActivitySubjectsResponse()
        {
        }
    }
}
