/*
 * Response holding the server version as one integer, which is zero when built without arguments.
 */
namespace Common.Model
{
    public class VersionResponse
    {
        public VersionResponse(int serverVersion)
        {
            ServerVersion = serverVersion;
        }

        public VersionResponse()
        {
        }

        public int ServerVersion { get; set; }
    }
}
