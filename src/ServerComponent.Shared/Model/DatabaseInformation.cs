/*
 * Holds the address and credentials of the database server. ConnectionController writes ServerUrl
 * as Server=, and when IntegratedSecurity is true it leaves Username and Password out of the
 * connection string.
 */
namespace ServerComponent.Shared.Model
{
    /// <summary>
    /// How to reach the SAP database server (not a company database).
    /// </summary>
    public class DatabaseInformation
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string ServerUrl { get; set; }
        public bool IntegratedSecurity { get; set; }
        public FactoryType FactoryType { get; set; }

        public DatabaseInformation(string username, string password, string server, bool integratedSecurity, FactoryType factoryType)
        {
            Username = username;
            Password = password;
            ServerUrl = server;
            IntegratedSecurity = integratedSecurity;
            FactoryType = factoryType;
        }
    }
}
