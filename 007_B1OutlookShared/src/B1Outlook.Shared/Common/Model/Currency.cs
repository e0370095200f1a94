/*
 * Holds a currency's code, name and the database name it belongs to, deriving from B1Data; both
 * constructors only store values and check nothing.
 */
namespace Common.Model
{
    public class Currency : B1Data
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string DataBase { get; set; }

        public Currency(string code, string name, string database)
        {
            Code = code;
            Name = name;
            DataBase = database;
        }

        public Currency()
        {
        }
    }
}
