/*
 * Holds a country's code, name and the database name it belongs to, deriving from B1Data; both
 * constructors only store values and check nothing.
 */
namespace Common.Model
{
    public class Country : B1Data
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string DataBase { get; set; }

        public Country(string code, string name, string dataBase)
        {
            Code = code;
            Name = name;
            DataBase = dataBase;
        }

        public Country()
        {
        }
    }
}
