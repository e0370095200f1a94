/*
 * Holds, for one database, an API key string and an active flag, set through the constructor or
 * the setters.
 */
namespace Common.Model
{
    public class MailChimpConfiguration
    {
        public string DataBase { get; set; }
        public string ApiKey { get; set; }
        public bool IsActive { get; set; }

        public MailChimpConfiguration(string dataBase, string apiKey, bool isActive)
        {
            DataBase = dataBase;
            ApiKey = apiKey;
            IsActive = isActive;
        }

        public MailChimpConfiguration()
        {
        }
    }
}
