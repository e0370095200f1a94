/*
 * Holds one activity subject: a numeric code, its name, a numeric type and the database it came
 * from. The filled constructor chains to the empty one and then assigns all four values.
 */
using Common.Interfaces.Model;
using System;

namespace Common.Model
{
    public class ActivitySubject : IActivitySubject
    {
        public ActivitySubject(int code, string name, int type, string database)
            : this()
        {
            Code = code;
            Name = name;
            Type = type;
            Database = database;
        }

        public ActivitySubject()
        {
        }

        public int Code { get; set; }

        public string Name { get; set; }

        public int Type { get; set; }

        public string Database { get; set; }
    }
}
