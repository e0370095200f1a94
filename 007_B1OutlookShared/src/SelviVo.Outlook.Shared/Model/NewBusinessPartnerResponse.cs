/*
 * Reports a business partner created in a database, tagged ObjectType.BusinessPartner. The
 * two-argument constructor also copies the code into DisplayCode, so both properties read the same
 * until a caller changes one.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class NewBusinessPartnerResponse : IResponse
    {
        public string DisplayCode { get; set; }

        public string Database { get; set; }
        public ObjectType ObjectType { get; set; }
        public string Code { get; set; }

        public NewBusinessPartnerResponse(string dataBase, string code)
            : this()
        {
            Database = dataBase;
            Code = code;
            DisplayCode = code;
        }

        public NewBusinessPartnerResponse()
        {
            ObjectType = ObjectType.BusinessPartner;
        }
    }
}
