/*
 * Response holding a single status flag, which is false when built without arguments.
 */
namespace Common.Model
{
    public class UntrackAllResponse
    {
        public UntrackAllResponse(bool status)
        {
            this.Status = status;
        }

        public UntrackAllResponse()
        {
        }

        public bool Status { get; set; }
    }
}
