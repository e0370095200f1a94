/*
 * Wraps a list of CompanyInformation items as Informations; the constructor stores the caller's
 * list reference, not a copy, and the parameterless one leaves it null.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class CompanyInformationresponse
    {
        public List<CompanyInformation> Informations { get; set; }

        public CompanyInformationresponse(List<CompanyInformation> informations)
        {
            Informations = informations;
        }

        public CompanyInformationresponse()
        {
        }
    }
}
