/*
 * Activity type entry holding an int code and a name, tagged with a database name. The
 * parameterless constructor leaves all three fields at their defaults.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class ActivityType : IActivityType
    {
        public int Code { get; set; }
        public string Name { get; set; }
        public string Database { get; set; }

        public ActivityType(int code, string name, string database) : this()
        {
            Code = code;
            Name = name;
            Database = database;
        }

        public ActivityType()
        {}
    }
}
