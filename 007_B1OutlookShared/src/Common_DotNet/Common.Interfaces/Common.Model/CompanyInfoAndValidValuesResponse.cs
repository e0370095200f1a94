/*
 * Wraps a list of CompanyInfoAndValidValues entries. The parameterless constructor, which the list
 * constructor chains to, tags it with the same GetCompanyData transfer type that
 * CompanyInfoAndValidValuesRequest uses.
 */
using System.Collections.Generic;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class CompanyInfoAndValidValuesResponse : IDataResponse
    {
        public List<CompanyInfoAndValidValues> CompanyInfoAndValidValueses { get; set; }
        public TransferDataType TransferType { get; set; }

        public CompanyInfoAndValidValuesResponse(List<CompanyInfoAndValidValues> companyInfoAndValidValueses) : this()
        {
            CompanyInfoAndValidValueses = companyInfoAndValidValueses;
        }

        public CompanyInfoAndValidValuesResponse()
        {
            TransferType = TransferDataType.GetCompanyData;
        }
    }
}
