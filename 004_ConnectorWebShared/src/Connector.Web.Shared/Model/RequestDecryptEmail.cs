/*
 * Body for an email decryption request; the empty constructor allows JSON deserialization.
 */
namespace Connector.Web.Shared.Model
{
    public class RequestDecryptEmail
    {
        public string Email { get; set; }

        public RequestDecryptEmail(string email)
        {
            Email = email;
        }

        public RequestDecryptEmail()
        {
        }
    }
}
