/*
 * Holds one user: a string code, a name, a numeric id and the database. The filled constructor
 * chains to the empty one before assigning.
 */
namespace Common.Model
{
    public class B1User
    {
        public B1User(string code, string name, int id, string database) : this()
        {
            Code = code;
            Name = name;
            Id = id;
            Database = database;
        }

        public B1User()
        {
        }

        public string Code { get; set; }

        public string Name { get; set; }
        
        public int Id { get; set; }

        public string Database { get; set; }
    }
}
