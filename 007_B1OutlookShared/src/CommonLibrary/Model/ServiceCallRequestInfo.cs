/*
 * Carries one service call number as a request payload; the empty constructor leaves it at 0.
 */
namespace Common.Model
{
    public class ServiceCallRequestInfo
    {
        public int ServiceCallNumber { get; set; }

        public ServiceCallRequestInfo(int serviceCallNumber)
        {
            ServiceCallNumber = serviceCallNumber;
        }

        public ServiceCallRequestInfo()
        {
        }
    }
}
