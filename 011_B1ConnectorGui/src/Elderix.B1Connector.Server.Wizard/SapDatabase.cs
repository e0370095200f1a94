/*
 * Holds one listed company database. Its name and company are fixed once constructed, while
 * username, password and status have public setters and start as whatever the constructor
 * receives.
 */
namespace ServerComponent.Shared.Model {
    public class SapDatabase {
        public string Database { get; private set; }
        public string Company { get; private set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Status { get; set; }

        public SapDatabase(string database, string company, string username,
            string password, string status) {

            Database = database;
            Company  = company;
            Username = username;
            Password = password;
            Status   = status;
        }
    }
}
