/*
 * Returns one business partner record with its database, tagged BusinessPartnerInformation. The
 * record is typed as the concrete class, so no converter attribute is needed. The two-argument
 * constructor chains to the parameterless one to get the tag.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class BusinessPartnerInformationResponse: IDataResponse
    {
        public string Database { get; set; }
        public TransferDataType TransferType { get; set; }
        public BusinessPartnerTransportObject BusinessPartnerTransportObject { get; set; }

        public BusinessPartnerInformationResponse(string database, BusinessPartnerTransportObject businessPartnerTransportObject) : this()
        {
            Database = database;
            BusinessPartnerTransportObject = businessPartnerTransportObject;
        }

        public BusinessPartnerInformationResponse()
        {
            TransferType = TransferDataType.BusinessPartnerInformation;
        }
    }
}
