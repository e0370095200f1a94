/*
 * One set of credentials (user name, password, database and API key); HeaderPacket carries a list
 * of them.
 */
namespace Connector.Web.Shared.Model
{
    public class LoginInformation
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Database { get; set; }
        public string ApiKey { get; set; }

        public LoginInformation(string username, string password, string database, string apiKey)
        {
            this.Username = username;
            this.Password = password;
            this.Database = database;
            this.ApiKey = apiKey;
        }

        /// <summary>
        /// Needed so a HeaderPacket's login list can be rebuilt from JSON.
        /// </summary>
        public LoginInformation()
        {
        }
    }
}
