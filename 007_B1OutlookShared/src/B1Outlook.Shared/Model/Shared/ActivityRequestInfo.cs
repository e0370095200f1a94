/*
 * Carries the activity number that identifies one activity in a request, set by constructor or
 * setter.
 */
namespace B1Outlook.Shared.Model.Shared
{
    public class ActivityRequestInfo
    {
        public int ActivityNumber { get; set; }

		public ActivityRequestInfo(int activityNumber)
		{
			ActivityNumber = activityNumber;
		}
		
		public ActivityRequestInfo()
		{
		}
    }
}
