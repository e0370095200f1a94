namespace SBO.DataAccess.Hana
{
    /// <summary>Where a HANA company schema is: the server ("host:port"), the schema (the company database) and the user.</summary>
    public class HanaDataLayerProviderConnectionInformation
    {
        public HanaDataLayerProviderConnectionInformation(string server, string schema, string userName, string password)
        {
            Server = server;
            Schema = schema;
            UserName = userName;
            Password = password;
        }

        public string Server { get; }

        public string Schema { get; }

        public string UserName { get; }

        public string Password { get; }
    }
}
