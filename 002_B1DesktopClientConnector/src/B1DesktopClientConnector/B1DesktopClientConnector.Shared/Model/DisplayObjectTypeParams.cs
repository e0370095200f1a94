/*
 * Identifies one object to display by database, object type and primary key; the empty constructor
 * leaves SapObjectType at None and both strings null until set.
 */
namespace B1ClientConnector.Shared.Model
{
    public class DisplayObjectTypeParams
    {
        public string DataBase { get; set; }
        public DisplayObjectType SapObjectType { get; set; }
        public string PrimaryKey { get; set; }

        public DisplayObjectTypeParams(string dataBase, DisplayObjectType sapObjectType, string primaryKey)
        {
            DataBase = dataBase;
            SapObjectType = sapObjectType;
            PrimaryKey = primaryKey;
        }

        public DisplayObjectTypeParams()
        {
        }
    }
}
