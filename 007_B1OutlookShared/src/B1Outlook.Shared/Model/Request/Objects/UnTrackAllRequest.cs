/*
 * Identifies an email by its GUID within a database so that all of its tracking entries can be
 * addressed together.
 */
namespace B1Outlook.Shared.Model.Request.Objects
{
    public class UnTrackAllRequest
    {
        public string Database { get; set; }
        public string EmailGuid { get; set; }

        public UnTrackAllRequest(string database, string emailGuid)
        {
            Database = database;
            EmailGuid = emailGuid;
        }

        public UnTrackAllRequest()
        {
        }
    }
}
