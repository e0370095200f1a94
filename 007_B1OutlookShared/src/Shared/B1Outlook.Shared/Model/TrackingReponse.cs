/*
 * Response carrying a single email GUID string.
 */
namespace Common.Model
{
    public class TrackingReponse
    {
        public TrackingReponse(string emailGuid)
        {
            EmailGuid = emailGuid;
        }

        public TrackingReponse()
        {
        }

        public string EmailGuid { get; set; }
    }
}
