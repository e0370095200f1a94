/*
 * Holds one state code with its country, display name and database name. Every member is a
 * settable string.
 */
namespace Common.Model
{
    public class State
    {
        public string Code { get; set; }
        public string Country { get; set; }
        public string Name { get; set; }
        public string Database { get; set; }

        public State(string code, string country, string name, string database)
        {
            Code = code;
            Country = country;
            Name = name;
            Database = database;
        }

        public State()
        {
        }
    }
}
