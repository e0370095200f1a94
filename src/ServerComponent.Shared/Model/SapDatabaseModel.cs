namespace ServerComponent.Shared.Model
{
    /// <summary>
    /// A company database of a subscription, with the DI API user the server works as.
    /// </summary>
    public class SapDatabaseModel
    {
        public string Database { get; set; }
        public string Company { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

        public SapDatabaseModel(string database, string company, string username, string password)
        {
            Database = database;
            Company = company;
            Username = username;
            Password = password;
        }

        public SapDatabaseModel()
        {
        }
    }
}
