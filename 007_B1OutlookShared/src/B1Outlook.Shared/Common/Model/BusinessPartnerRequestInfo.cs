/*
 * Carries a single CardCode string; the parameterless constructor leaves it null, the other stores
 * the argument unchecked.
 */
namespace Common.Model
{
    public class BusinessPartnerRequestInfo
    {
        public string CardCode { get; set; }

        public BusinessPartnerRequestInfo(string cardCode)
        {
            CardCode = cardCode;
        }

        public BusinessPartnerRequestInfo()
        {

        }
    }
}
