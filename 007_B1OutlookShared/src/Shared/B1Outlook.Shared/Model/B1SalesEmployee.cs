/*
 * Holds one sales employee: a numeric code, a name and the database. The filled constructor chains
 * to the empty one first.
 */
namespace Common.Model
{
    public class B1SalesEmployee
    {
        public B1SalesEmployee(int code, string name, string database)
            : this()
        {
            Code = code;
            Name = name;
            Database = database;
        }

        public B1SalesEmployee()
        {
        }

        public int Code { get; set; }

        public string Name { get; set; }

        public string Database { get; set; }
    }
}
