/*
 * Asks for company info and valid values from several databases in one request. The list
 * constructor chains to the parameterless one, which sets TransferType to GetCompanyData.
 */
using System.Collections.Generic;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class CompanyInfoAndValidValuesRequest : IDatabaseRequest
    {
        public List<string> DatabasesToGetDataFrom { get; set; }
        public TransferDataType TransferType { get; set; }

        public CompanyInfoAndValidValuesRequest(List<string> databasesToGetDataFrom) : this()
        {
            DatabasesToGetDataFrom = databasesToGetDataFrom;
        }

        public CompanyInfoAndValidValuesRequest()
        {
            TransferType = TransferDataType.GetCompanyData;
        }
    }
}
