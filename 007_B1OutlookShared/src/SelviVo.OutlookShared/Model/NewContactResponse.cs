/*
 * Reports a contact created in a database, tagged ObjectType.Contact. The arguments come code
 * first, then database, and the code is also copied into DisplayCode.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class NewContactResponse : IResponse
    {
        public string Code { get; set; }

        public string DisplayCode { get; set; }
        public string Database { get; set; }
        public ObjectType ObjectType { get; set; }

        public NewContactResponse(string code, string dataBase)
            : this()
        {
            Code = code;
            DisplayCode = code;
            Database = dataBase;
        }

        public NewContactResponse()
        {
            ObjectType = ObjectType.Contact;
        }
    }
}
