/*
 * Holds one interest range: a numeric number, a name and the source database, set through the
 * constructor or the properties.
 */
namespace Common.Model
{
    public class B1InterestRange
    {
        public B1InterestRange(int number, string name, string database)
        {
            Number = number;
            Name = name;
            Database = database;
        }

        public B1InterestRange()
        {

        }

        public int Number { get; set; }

        public string Name { get; set; }

        public string Database { get; set; }
    }
}
