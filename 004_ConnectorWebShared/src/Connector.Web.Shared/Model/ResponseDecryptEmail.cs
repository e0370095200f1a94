namespace Connector.Web.Shared.Model
{
    /// <summary>
    /// Reply to an email decryption request; it uses ResponseStatus, not ServerResponseStatus like
    /// the subscription replies.
    /// </summary>
    public class ResponseDecryptEmail
    {
        public string Email { get; set; }
        public ResponseStatus Status { get; set; }
        public string Error { get; set; }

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
