/*
 * Carries no data; creating it does nothing beyond making the object.
 */
namespace Common.Model
{
    public class ServerSetupRequest
    {
        public ServerSetupRequest()
        {
        }
    }
}
