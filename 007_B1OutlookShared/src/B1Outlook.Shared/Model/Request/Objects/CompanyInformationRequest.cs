/*
 * Holds the database names for a company-information request; the constructor keeps the caller's
 * list reference rather than a copy.
 */
using System.Collections.Generic;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class CompanyInformationRequest {
        public List<string> DataBases { get; set; }

        public CompanyInformationRequest(List<string> dataBases)
        {
            DataBases = dataBases;
        }

        public CompanyInformationRequest() {}
    }
}
