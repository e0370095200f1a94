/*
 * Asks one database for the contact information of the business partner given by CardCode. Both
 * constructors set TransferType to BusinessPartnerContactInformation, because the two-argument
 * constructor chains to the parameterless one.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class BpContactsInformationRequest : IBpContactsInformationRequest
    {
        public TransferDataType TransferType { get; set; }
        public string DatabaseToWorkWith { get; set; }
        public string CardCode { get; set; }

        public BpContactsInformationRequest(string dataBase, string cardCode)
            : this()
        {
            DatabaseToWorkWith = dataBase;
            CardCode = cardCode;
        }

        public BpContactsInformationRequest()
        {
            TransferType = TransferDataType.BusinessPartnerContactInformation;
        }
    }
}
