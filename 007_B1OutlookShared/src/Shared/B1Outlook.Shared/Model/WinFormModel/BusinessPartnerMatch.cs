/*
 * Holds a full snapshot of one business partner: identity, type, balances, contact numbers,
 * addresses, contact persons, open object counts, tracking counts, user-defined fields and flags.
 * Both constructors set TransferType to DataSourceToAddIn, since the long one chains to the
 * parameterless one first. Helper methods turn the type into a translated label and the website
 * into a display form or a full URI. A JSON converter on Udfs lets the interface-typed list be
 * deserialized.
 */
using Elderix.Utilities;
using Common.IXVONIX;
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Common.Model
{
    public class BusinessPartnerMatch
    {
        public BusinessPartnerMatch()
        {
            TransferType = TransferDataType.DataSourceToAddIn;
        }

        /// <summary>
        /// Assigns every argument directly. Lists and dictionaries are stored as the same
        /// references the caller passed, so later changes to them show through here.
        /// </summary>
        public BusinessPartnerMatch(string database, string code, string name, BusinessPartnerType type, string group,
            string website, string email, double balance, double balanceFc, string currency, List<ContactNumbers> contactNumbers,
            List<Address> address, ContactPerson defaultContactPerson, List<ContactPerson> contactPersons, Dictionary<ObjectType, int> openObjectCounts,
            int totalTrackingCount, int myTrackingCount, List<IUdfValue> udfs, int slpCode,
            string remarks, string federalTaxId, bool havePossibleSqlReports,
            Dictionary<int, bool> properties, string companyName, string localCurrency,
            bool inactive)
            : this()
        {
            Database = database;
            Code = code;
            Name = name;
            Type = type;
            Group = group;
            Website = website;
            Email = email;
            Balance = balance;
            BalanceFc = balanceFc;
            Currency = currency;
            ContactNumbers = contactNumbers;
            Address = address;
            DefaultContactPerson = defaultContactPerson;
            ContactPersons = contactPersons;
            OpenObjectCounts = openObjectCounts;
            TotalTrackingCount = totalTrackingCount;
            MyTrackingCount = myTrackingCount;
            Udfs = udfs;
            SlpCode = slpCode;
            Remarks = remarks;
            FederalTaxId = federalTaxId;
            HavePossibleSqlReports = havePossibleSqlReports;
            Properties = properties;
            CompanyName = companyName;
            LocalCurrency = localCurrency;
            Inactive = inactive;
        }

        public string Database { get; set; }

        public TransferDataType TransferType { get; set; }

        /// <summary>
        /// Only lead, customer and supplier have labels; any other BusinessPartnerType throws
        /// ArgumentOutOfRangeException, so a new enum member needs its own case here.
        /// </summary>
        public string GetTypeDescription()
        {
            switch (Type)
            {
                case BusinessPartnerType.BUSINESS_PARTNER_LEAD:
                    return TranslationShared.Lead;
                case BusinessPartnerType.BUSINESS_PARTNER_CUSTOMER:
                    return TranslationShared.Customer;
                case BusinessPartnerType.BUSINESS_PARTNER_SUPPLIER:
                    return TranslationShared.Supplier;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public string GetWebsite()
        {
            if (string.IsNullOrEmpty(Website))
            {
                return TranslationShared.ClickToAdd;
            }

            if (Website.ToUpper().StartsWith("HTTP://"))
            {
                return Website.Remove(0, 7);
            }

            if (Website.ToUpper().StartsWith("HTTPS://"))
            {
                return Website.Remove(0, 8);
            }

            return Website;
        }
        
        public string GetWebsiteFullUri()
        {
            if (string.IsNullOrWhiteSpace(Website))
            {
                return Website;
            }

            bool startsWithHttp = Website.ToUpperInvariant().StartsWith("HTTP://");
            bool startsWithHttps = Website.ToUpperInvariant().StartsWith("HTTPS://");

            if (!startsWithHttp && !startsWithHttps)
            {
                return "http://" + Website;
            }

            return Website;
        }

        public string Code { get; set; }

        public string Name { get; set; }

        public BusinessPartnerType Type { get; set; }

        public string Group { get; set; }

        public string Website { get; set; }

        public string Email { get; set; }

        public double Balance { get; set; }
        
        public string Currency { get; set; }

        public double BalanceFc { get; set; }

        public List<ContactNumbers> ContactNumbers { get; set; }

        public List<Address> Address { get; set; }

        public ContactPerson DefaultContactPerson { get; set; }

        public List<ContactPerson> ContactPersons { get; set; }

        public Dictionary<ObjectType, int> OpenObjectCounts { get; set; }

        public int TotalTrackingCount { get; set; }

        public int MyTrackingCount { get; set; }

        /// <summary>
        /// The Newtonsoft converter reads this interface-typed list from JSON by creating UdfValue
        /// instances, since IUdfValue itself cannot be instantiated.
        /// </summary>
        [JsonConverter(typeof(ConcreteTypeConverter<IUdfValue, UdfValue>))]
        public List<IUdfValue> Udfs { get; set; }

        public int SlpCode { get; set; }

        public string Remarks { get; set; }

        public string FederalTaxId { get; set; }

        public bool HavePossibleSqlReports { get; set; }

        public Dictionary<int, bool> Properties { get; set; }
        
        public string CompanyName { get; set; }
        
        public string LocalCurrency { get; set; }

        public bool Inactive { get; set; }
    }
}
