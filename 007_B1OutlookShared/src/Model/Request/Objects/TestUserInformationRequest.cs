/*
 * Carries a user name, a password and a database name for a user test request; the constructor
 * stores all three unchecked.
 */
namespace B1Outlook.Shared.Model.Request.Objects {
    public class TestUserInformationRequest {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Database { get; set; }

        public TestUserInformationRequest (string username, string password, string database) {
            Username = username;
            Password = password;
            Database = database;
        }

        public TestUserInformationRequest() {}
    }
}
