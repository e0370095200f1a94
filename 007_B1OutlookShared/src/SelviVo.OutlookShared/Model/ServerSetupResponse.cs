/*
 * An empty response type with no properties; its constructor does nothing.
 */
namespace Common.Model
{
    public class ServerSetupResponse
    {

        public ServerSetupResponse()
        {

        }
    }

}
