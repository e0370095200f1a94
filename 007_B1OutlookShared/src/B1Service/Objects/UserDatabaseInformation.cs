using System;
using System.Collections.Generic;
using B1Outlook.Shared.Model.Shared;

namespace B1Outlook.Shared.Model.Response.Objects
{
    /// <summary>
    /// Represents the database information.
    /// </summary>
    [Obsolete("Replaced by new caching so do not use")]
    public class UserDatabaseInformation
    {
        #region Properties

        /// <summary>
        /// Gets the name of the database.
        /// </summary>
        public string DatabaseName { get; set; }

        /// <summary>
        /// Gets or sets the name of the company.
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// Gets the street as found in the company information.
        /// </summary>
        public string Street { get; set; }

        /// <summary>
        /// Gets or sets the block (if available) as found in the company information.
        /// </summary>
        public string Block { get; set; }

        /// <summary>
        /// Gets or sets the building (if available) as found in the company information.
        /// </summary>
        public string Building { get; set; }

        /// <summary>
        /// Gets or sets the city as found in the company information.
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// Gets or sets the zip code as found in the company information.
        /// </summary>
        public string ZipCode { get; set; }

        /// <summary>
        /// Gets or sets the county (if available) as found in the company information.
        /// </summary>
        public string County { get; set; }

        /// <summary>
        /// Gets or sets the state (if available) as found in the company information.
        /// </summary>
        public string State { get; set; }

        /// <summary>
        /// Gets the country code as found in the company information.
        /// </summary>
        public string Country { get; set; }

        /// <summary>
        /// Gets the local curreny code as found in the company information.
        /// </summary>
        public string LocalCurrency { get; set; }

        /// <summary>
        /// Gets the attachment folder server side setting.
        /// </summary>
        public string AttachmentFolder { get; set; }

        /// <summary>
        /// Gets the list of available user defined fields on a business partner master record.
        /// </summary>
        public List<Udf> BusinessPartnerUdfs { get; set; }

        /// <summary>
        /// Gets the list of available user defined fields on a contact person record.
        /// </summary>
        public List<Udf> ContactPersonUdfs { get; set; }

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="UserDatabaseInformation"/> class.
        /// </summary>
        /// <param name="databaseName">The database name.</param>
        /// <param name="companyName">The company name.</param>
        /// <param name="street">The street.</param>
        /// <param name="block">The block.</param>
        /// <param name="building">The building.</param>
        /// <param name="city">The city.</param>
        /// <param name="zipCode">The zip code.</param>
        /// <param name="county">The county.</param>
        /// <param name="state">The state.</param>
        /// <param name="country">The country.</param>
        /// <param name="localCurrency">The local curreny.</param>
        /// <param name="attachmentFolder">The attachment folder.</param>
        /// <param name="businessPartnerUdfs">The business partner UDFS.</param>
        /// <param name="contactPersonUdfs">The contact person UDFS.</param>
        public UserDatabaseInformation(string databaseName, string companyName, string street, string block, string building, string city, string zipCode, string county, string state, string country, string localCurrency, string attachmentFolder, List<Udf> businessPartnerUdfs, List<Udf> contactPersonUdfs)
        {
            // All fourteen arguments are stored unchanged, and the two Udf lists are kept by
            // reference. The Obsolete attribute makes every use of this type produce a compiler
            // warning.
            DatabaseName = databaseName;
            CompanyName = companyName;
            Street = street;
            Block = block;
            Building = building;
            City = city;
            ZipCode = zipCode;
            County = county;
            State = state;
            Country = country;
            LocalCurrency = localCurrency;
            AttachmentFolder = attachmentFolder;
            BusinessPartnerUdfs = businessPartnerUdfs;
            ContactPersonUdfs = contactPersonUdfs;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserDatabaseInformation"/> class.
        /// </summary>
        public UserDatabaseInformation()
        {
        }

        #endregion

        /// <summary>
        /// Gets the address technical.
        /// </summary>
        /// <returns>The address.</returns>
        public string GetAddressTechnical()
        {
            // Joins Street, ZipCode, City and Country with single spaces; Block, Building, County
            // and State are left out. For example, "Main St 1", "12345", "Springfield", "US" gives
            // "Main St 1 12345 Springfield US". Null or empty parts leave doubled or edge spaces.
            return Street + " " + ZipCode + " " + City + " " + Country;
        }
    }
}
