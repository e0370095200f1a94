/*
 * Bundles company data for one database: its name, the company's address parts, local currency and
 * attachment folder. It also holds the user-defined field lists for business partners and contact
 * persons. The Obsolete attribute makes every use raise a compiler warning. The filled constructor
 * only assigns fields, and the parameterless one leaves them null.
 */
using Common.Interfaces.Model;
using System.Collections.Generic;

namespace Common.Model
{
    [System.Obsolete("Replaced by new caching so do not use")]
    public class UserDatabaseInformation
    {
        public UserDatabaseInformation(string databaseName, string companyName, string street, string block, string building, string city, 
            string zipCode, string county, string state, string country, string localCurrency, string attachmentFolder,
            List<Udf> businessPartnerUdfs, List<Udf> contactPersonUdfs)
        {
            this.DatabaseName = databaseName;
            this.CompanyName = companyName;
            this.Street = street;
            this.Block = block;
            this.Building = building;
            this.City = city;
            this.ZipCode = zipCode;
            this.County = county;
            this.State = state;
            this.Country = country;
            this.LocalCurrency = localCurrency;
            this.AttachmentFolder = attachmentFolder;
            this.BusinessPartnerUdfs = businessPartnerUdfs;
            this.ContactPersonUdfs = contactPersonUdfs;
        }

        public UserDatabaseInformation()
        {
        }

        public string DatabaseName { get; set; }

        public string CompanyName { get; set; }

        public string Street { get; set; }

        public string Block { get; set; }

        public string Building { get; set; }

        public string City { get; set; }

        public string ZipCode { get; set; }

        public string County { get; set; }

        public string State { get; set; }

        public string Country { get; set; }

        public string LocalCurrency { get; set; }

        public string AttachmentFolder { get; set; }
        
        public List<Udf> BusinessPartnerUdfs { get; set; }

        public List<Udf> ContactPersonUdfs { get; set; }

        /// <summary>
        /// Joins street, zip code, city and Country with spaces, e.g. "Main St 1000 Town XX".
        /// Unlike Address it uses the Country value directly, and it ignores Block, Building,
        /// County and State.
        /// </summary>
        public string GetAddressTechnical()
        {
            return this.Street + " " + this.ZipCode + " " + this.City + " " + this.Country;
        }
    }
}
