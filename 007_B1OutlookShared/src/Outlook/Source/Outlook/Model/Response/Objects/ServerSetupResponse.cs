/*
 * Empty class with no properties; its instances carry no data.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    public class ServerSetupResponse
    {
        public ServerSetupResponse()
        {
        }
    }
}
