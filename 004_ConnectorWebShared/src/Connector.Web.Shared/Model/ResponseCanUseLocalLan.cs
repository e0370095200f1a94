namespace Connector.Web.Shared.Model
{
    /// <summary>
    /// Reply to the local LAN query, with a status and error text that only the constructor can
    /// set.
    /// </summary>
    public class ResponseCanUseLocalLan
    {
        public ServerResponseStatus ServerResponseStatus { get; private set; }
        public string Error { get; private set; }

        public ResponseCanUseLocalLan(ServerResponseStatus serverResponseStatus, string error)
        {
            this.ServerResponseStatus = serverResponseStatus;
            this.Error = error;
        }
    }
}
