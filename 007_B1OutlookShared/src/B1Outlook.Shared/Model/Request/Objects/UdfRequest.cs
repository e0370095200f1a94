/*
 * Pairs a user-defined field name with the database it belongs to.
 */
namespace B1Outlook.Shared.Model.Request.Objects
{
    public class UdfRequest
    {
        public string Field { get; set; }

        public string Database { get; set; }

        public UdfRequest()
        {
            
        }

        public UdfRequest(string field, string database)
        {
            Field = field;
            Database = database;
        }
    }
}
