/*
 * A general response that names one object by code and display code in a database, with an
 * ObjectType the caller supplies.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class Response : IResponse
    {
        public string Code { get; set; }
        public string DisplayCode { get; set; }
        public string Database { get; set; }
        public ObjectType ObjectType { get; set; }

        /// <summary>
        /// This form copies code into DisplayCode, while the four-argument form lets the two
        /// differ. The parameterless constructor sets nothing, so ObjectType starts at the enum's
        /// default value.
        /// </summary>
        public Response(string code, string database, ObjectType objectType)
        {
            Code = code;
            DisplayCode = code;
            Database = database;
            ObjectType = objectType;
        }

        public Response(string code, string displayCode, string database, ObjectType objectType)
            : this()
        {
            Code = code;
            DisplayCode = displayCode;
            Database = database;
            ObjectType = objectType;
        }

        public Response()
        {

        }
    }
}
