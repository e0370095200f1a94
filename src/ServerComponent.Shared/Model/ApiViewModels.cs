/*
 * Request and response shapes for the API: a server version update keyed by API key, and a
 * database list update that carries a login and one database/company pair per entry. Each
 * constructor only copies its arguments. ApiResultViewModel has no constructor, so it is filled by
 * setting its properties, for example by a JSON deserializer.
 */
using System.Collections.Generic;

namespace ServerComponent.Shared.Model
{
    public class ApiUpdateServerVersionViewModel
    {
        public ApiUpdateServerVersionViewModel(string apiKey, string version)
        {
            ApiKey = apiKey;
            Version = version;
        }

        public string ApiKey { get; set; }
        public string Version { get; set; }
    }

    public class ApiDatabaseViewModel
    {
        public ApiDatabaseViewModel(string database, string company)
        {
            Database = database;
            Company = company;
        }

        public string Database { get; set; }
        public string Company { get; set; }
    }

    public class ApiUpdateDatabaseViewModel
    {
        public ApiUpdateDatabaseViewModel(string username, string password, string apiKey, List<ApiDatabaseViewModel> databases)
        {
            Username = username;
            Password = password;
            ApiKey = apiKey;
            Databases = databases;
        }

        public string Username { get; set; }
        public string Password { get; set; }
        public string ApiKey { get; set; }
        /// <summary>
        /// The list is stored as passed, not copied, so later changes to the caller's list show
        /// here. It may be null.
        /// </summary>
        public List<ApiDatabaseViewModel> Databases { get; set; }
    }

    /// <summary>The portal's answer to every call.</summary>
    public class ApiResultViewModel
    {
        public bool IsValid { get; set; }
        public string ErrorMessage { get; set; }
    }
}
