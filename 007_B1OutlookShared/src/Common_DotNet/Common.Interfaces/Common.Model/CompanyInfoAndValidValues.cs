/*
 * Holds one database's company details and the lookup lists a client needs for that company, such
 * as users, countries, currencies, accounts, tax codes and user-defined field sets per object
 * kind. The long constructor fills the address parts, currencies, attachment path and the seven
 * UDF lists. All other lists stay null for the caller to assign. GetAddressTechnical joins four of
 * the address fields into one line.
 */
using System.Collections.Generic;
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
    public class CompanyInfoAndValidValues
    {
        public string Database { get; set; }
        public TransferDataType TransferType { get; set; }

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
        public string SystemCurrency { get; set; }
        public string AttachmentPath { get; set; }

        public List<Udf> BusinessPartnerUdfs { get; set; }
        public List<Udf> ContactPersonUdfs { get; set; }
        public List<Udf> ActivityUdfs { get; set; }
        public List<Udf> ServiceCallUdfs { get; set; }
        public List<Udf> SalesOpportunitiesUdfs { get; set; }
        public List<Udf> AbsenceUdfs { get; set; }
        public List<Udf> DocumentHeaderUdfs { get; set; }

        public List<B1User> B1Users { get; set; }
        public List<CodeNameValidValue> Countries { get; set; }
        public List<State> States { get; set; }
        public List<CodeNameValidValue> Currencies { get; set; }
        public List<B1SalesEmployee> SalesEmployees { get; set; }

        /// <summary>
        /// The list holds an interface type, which Json.NET cannot create on its own. The attribute
        /// hands the property to ConcreteTypeConverter with KeyNameValidValue as the concrete type.
        /// </summary>
        [JsonConverter(typeof(ConcreteTypeConverter<IKeyNameValidValue, KeyNameValidValue>))]
        public List<IKeyNameValidValue> PaymentTerms { get; set; }

        public List<GlAccount> GlAccounts { get; set; }
        public List<CodeNameValidValue> Warehouses { get; set; }
        public List<TaxCode> TaxCodes { get; set; }

        /// <summary>
        /// Needs the same converter as PaymentTerms because this list is also typed by the
        /// interface.
        /// </summary>
        [JsonConverter(typeof(ConcreteTypeConverter<IKeyNameValidValue, KeyNameValidValue>))]
        public List<IKeyNameValidValue> OpportunityLevelOfInterests { get; set; }
        public List<B1SalesStage> OpportunityStages { get; set; }
        public List<B1InformationSource> OpportunityInformationSources { get; set; }
        public List<B1Industry> OpportunityIndustries { get; set; }
        public List<B1InterestRange> OpportunityInterestRanges { get; set; }

        /// <summary>
        /// Does not chain to this(), so TransferType keeps the enum's default value instead of
        /// GetCompanyData. B1Users, Countries, States, Currencies, GlAccounts and the opportunity
        /// lists remain null.
        /// </summary>
        public CompanyInfoAndValidValues(string database, string companyName, string street, string block, string building, string city, string zipCode, string county, string state, string country, string localCurrency, string systemCurrency, string attachmentPath, List<Udf> businessPartnerUdfs, List<Udf> contactPersonUdfs, List<Udf> activityUdfs, List<Udf> serviceCallUdfs, List<Udf> salesOpportunitiesUdfs, List<Udf> absenceUdfs, List<Udf> documentHeaderUdfs)
        {
            Database = database;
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
            SystemCurrency = systemCurrency;
            AttachmentPath = attachmentPath;
            BusinessPartnerUdfs = businessPartnerUdfs;
            ContactPersonUdfs = contactPersonUdfs;
            ActivityUdfs = activityUdfs;
            ServiceCallUdfs = serviceCallUdfs;
            SalesOpportunitiesUdfs = salesOpportunitiesUdfs;
            AbsenceUdfs = absenceUdfs;
            DocumentHeaderUdfs = documentHeaderUdfs;
        }

        public CompanyInfoAndValidValues()
        {
            TransferType = TransferDataType.GetCompanyData;
        }

        public string GetAddressTechnical()
        {
            // Uses only Street, ZipCode, City and Country, joined by single spaces. Block,
            // Building, County and State are left out. A null field becomes empty text: Street
            // "Main 1", ZipCode "1000", City "Town" and a null Country give "Main 1 1000 Town "
            // with a trailing space.
            return $"{Street} {ZipCode} {City} {Country}";
        }
    }
}
