/*
 * Holds one industry entry: a numeric code, a name and the source database, set through the
 * constructor or the properties.
 */
namespace Common.Model
{
    public class B1Industry
    {
        public B1Industry(int code, string name, string database)
        {
            Code = code;
            Name = name;
            Database = database;
        }

        public B1Industry()
        {
        }

        public int Code { get; set; }

        public string Name { get; set; }

        public string Database { get; set; }
    }
}
