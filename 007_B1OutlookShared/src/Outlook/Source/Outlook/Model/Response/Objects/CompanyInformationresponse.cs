/*
 * Wraps a list of CompanyInformation items in Informations; the empty constructor leaves it null,
 * and the other keeps the caller's list reference.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using System.Collections.Generic;

    using B1Outlook.Shared.Model.Shared;

    public class CompanyInformationresponse 
    {
        public List<CompanyInformation> Informations { get; set; }

        public CompanyInformationresponse(List<CompanyInformation> informations)
        { this.Informations = informations; }

        public CompanyInformationresponse()
        {
        }
    }
}
