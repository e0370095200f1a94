/*
 * Response holding a single status flag, which is false when built without arguments.
 */
namespace Common.Model
{
    public class UntrackingResponse
    {
        public UntrackingResponse(bool status)
        {
            this.Status = status;
        }

        public UntrackingResponse()
        {
        }

        public bool Status { get; set; }
    }
}
