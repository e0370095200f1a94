/*
 * Selection filter holding a single activity id.
 */
namespace Common.Model
{
    public class ChooseFromListActivityParameter
    {
        public int ActivityId { get; set; }

        public ChooseFromListActivityParameter(string activityId = null)
        {
            if (activityId != null)
            {
                // Non-numeric text leaves ActivityId at 0, as a null argument does, while "42"
                // gives 42.
                int.TryParse(activityId, out int result);
                ActivityId = result;
            }
        }
    }
}
