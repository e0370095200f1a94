/*
 * Reports a user-defined field update, tagged ObjectType.Contact. The full constructor chains to
 * the parameterless one, copies the code into DisplayCode and also carries ContactPersonCode.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class UdfUpdateResponse: IUdfUpdateResponse
    {
        public string DisplayCode { get; set; }
        public string Database { get; set; }
        public ObjectType ObjectType { get; set; }
        public string Code { get; set; }
        public int ContactPersonCode { get; set; }

        public UdfUpdateResponse(string dataBase, string code, int contactPersonCode) : this()
        {
            Database = dataBase;
            Code = code;
            DisplayCode = code;
            ContactPersonCode = contactPersonCode;
        }

        public UdfUpdateResponse()
        {
            ObjectType = ObjectType.Contact;
        }
    }
}
