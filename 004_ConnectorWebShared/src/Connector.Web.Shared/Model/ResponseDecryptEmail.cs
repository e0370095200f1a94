namespace Connector.Web.Shared.Model
{
    public class ResponseDecryptEmail
    {
        public string Email { get; private set; }
        public ResponseStatus Status { get; private set; }
        public string Error { get; private set; }

        public ResponseDecryptEmail(string email, ResponseStatus status, string error)
        {
            Email = email;
            Status = status;
            Error = error;
        }

        public ResponseDecryptEmail()
        {
        }
    }
}
