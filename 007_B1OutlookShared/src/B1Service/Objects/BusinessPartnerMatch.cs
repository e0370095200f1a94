using System.Collections.Generic;
using B1Outlook.Shared.Model.Shared;

namespace B1Outlook.Shared.Model.Response.Objects
{
    /// <summary>
    /// Represents a business partner match object.
    /// </summary>
    public class BusinessPartnerMatch : Match
    {
        #region Properties

        /// <summary>
        /// Gets or sets the card code.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets the full name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the business partner type.
        /// </summary>
        public BusinessPartnerType Type { get; set; }

        /// <summary>
        /// Gets or sets the group name.
        /// </summary>
        public string Group { get; set; }

        /// <summary>
        /// Gets or sets the website URI.
        /// </summary>
        public string Website { get; set; }

        /// <summary>
        /// Gets or sets the email address.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets the balance (Unused in v4.2.x).
        /// </summary>
        public double Balance { get; set; }

        /// <summary>
        /// Gets or sets the currency (Unused in v4.2.x).
        /// </summary>
        public string Currency { get; set; }

        /// <summary>
        /// Gets or sets the foreign currency balance (Unused in v4.2.x).
        /// </summary>
        public double BalanceFc { get; set; }

        /// <summary>
        /// Gets or sets the contact numbers.
        /// </summary>
        public List<ContactNumbers> ContactNumbers { get; set; }

        /// <summary>
        /// Gets or sets the addresses.
        /// </summary>
        public List<Address> Address { get; set; }

        /// <summary>
        /// Gets or sets the contact person.
        /// </summary>
        public ContactPerson ContactPerson { get; set; }

        /// <summary>
        /// Gets or sets the count of open objects.
        /// </summary>
        public Dictionary<ObjectType, int> OpenObjectCounts { get; set; }

        /// <summary>
        /// Gets or sets the count for tracking.
        /// </summary>
        public int TotalTrackingCount { get; set; }

        /// <summary>
        /// Gets or sets the count in my tracking.
        /// </summary>
        public int MyTrackingCount { get; set; }

        /// <summary>
        /// Gets or sets the udfs on the business partner master data.
        /// </summary>
        public List<UdfValue> Udfs { get; set; }

        /// <summary>
        /// Gets or sets the salesperson code.
        /// </summary>
        public int SlpCode { get; set; }

        /// <summary>
        /// Gets or sets the remarks.
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// Gets or sets the federal tax id.
        /// </summary>
        public string FederalTaxId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [have possible SQL reports].
        /// </summary>
        /// <value>
        /// <c>true</c> if [have possible SQL reports]; otherwise, <c>false</c>.
        /// </value>
        public bool HavePossibleSqlReports { get; set; }

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BusinessPartnerMatch"/> class.
        /// </summary>
        public BusinessPartnerMatch()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BusinessPartnerMatch"/> class.
        /// </summary>
        /// <param name="database">The source database.</param>
        /// <param name="matchType">Type of the match.</param>
        /// <param name="code">The card code.</param>
        /// <param name="name">The full name.</param>
        /// <param name="type">The business partner type.</param>
        /// <param name="group">The group name.</param>
        /// <param name="website">The website URI.</param>
        /// <param name="email">The email address.</param>
        /// <param name="balance">The balance (Unused in v4.2.x).</param>
        /// <param name="balanceFc">The foreign currency balance (Unused in v4.2.x).</param>
        /// <param name="currency">The currency (Unused in v4.2.x).</param>
        /// <param name="contactNumbers">The contact numbers.</param>
        /// <param name="address">The addresses.</param>
        /// <param name="contactPerson">The contact person.</param>
        /// <param name="openObjectCounts">The count of open objects.</param>
        /// <param name="totalTrackingCount">The count for tracking.</param>
        /// <param name="myTrackingCount">The count in my tracking.</param>
        /// <param name="udfs">The udfs on the business partner master data.</param>
        /// <param name="slpCode">The salesperson code.</param>
        /// <param name="remarks">The remarks.</param>
        /// <param name="federalTaxId">The federal tax id.</param>
        /// <param name="havePossibleSqlReports">if set to <c>true</c> [have possible SQL reports].</param>
        public BusinessPartnerMatch(
            string database,
            MatchType matchType,
            string code,
            string name,
            BusinessPartnerType type,
            string @group,
            string website,
            string email,
            double balance,
            double balanceFc,
            string currency,
            List<ContactNumbers> contactNumbers,
            List<Address> address,
            ContactPerson contactPerson,
            Dictionary<ObjectType, int> openObjectCounts,
            int totalTrackingCount,
            int myTrackingCount,
            List<UdfValue> udfs,
            int slpCode,
            string remarks,
            string federalTaxId,
            bool havePossibleSqlReports)
            : base(database, matchType)
        {
            // The Match base constructor sets Database and MatchType before this body runs. The
            // remaining arguments are copied one to one into properties, without validation.
            Code = code;
            Name = name;
            Type = type;
            // The parameter is declared as @group; the @ only escapes the name, so plain group is
            // the same parameter.
            Group = group;
            Website = website;
            Email = email;
            // Balance, BalanceFc and Currency are stored here, but no member of this class reads
            // them.
            Balance = balance;
            BalanceFc = balanceFc;
            Currency = currency;
            // The lists and the dictionary are stored by reference, not copied. A null argument
            // remains null.
            ContactNumbers = contactNumbers;
            Address = address;
            ContactPerson = contactPerson;
            OpenObjectCounts = openObjectCounts;
            TotalTrackingCount = totalTrackingCount;
            MyTrackingCount = myTrackingCount;
            Udfs = udfs;
            SlpCode = slpCode;
            Remarks = remarks;
            FederalTaxId = federalTaxId;
            HavePossibleSqlReports = havePossibleSqlReports;
        }

        #endregion

        /// <summary>
        /// Gets the type description.
        /// </summary>
        /// <returns>The type description.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException"></exception>
        public string GetTypeDescription()
        {
            // Maps the partner type to its translated label. Only Lead, Customer and Supplier are
            // handled; any other value, including an undefined cast integer, throws.
            switch (Type)
            {
                case BusinessPartnerType.Lead:
                    return IXVONIX.TranslationShared.Lead;
                case BusinessPartnerType.Customer:
                    return IXVONIX.TranslationShared.Customer;
                case BusinessPartnerType.Supplier:
                    return IXVONIX.TranslationShared.Supplier;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Gets the website description.
        /// </summary>
        /// <returns>The website description.</returns>
        public string GetWebsite()
        {
            // A null or empty Website returns the ClickToAdd translation instead of an empty
            // string.
            if (string.IsNullOrEmpty(Website))
            {
                return IXVONIX.TranslationShared.ClickToAdd;
            }
            if (Website.ToUpper().StartsWith("HTTP://"))
            {
                return Website.Remove(0, 7);
            }
            return Website.ToUpper().StartsWith("HTTPS://") ? Website.Remove(0, 8) : Website;
        }

        /// <summary>
        /// Builds a navigable address from Website. Null, empty or whitespace-only values are
        /// returned as they are, so the result can be null.
        /// </summary>
        public string GetWebsiteFullUri()
        {
            if (string.IsNullOrWhiteSpace(Website))
            {
                return Website;
            }
            var needsPrefix = !Website.ToUpperInvariant().StartsWith("HTTP://");
            var needsPrefixHttps = !Website.ToUpperInvariant().StartsWith("HTTPS://");
            // The prefix is added only when Website starts with neither scheme.
            if (needsPrefix && needsPrefixHttps)
            {
                return "http://" + Website;
            }
            return Website;
        }
    }

    /// <summary>
    /// Represents a contact person.
    /// </summary>
    public class ContactPerson
    {
        #region Properties

        /// <summary>
        /// Gets or sets the contact person code.
        /// </summary>
        public int ContactCode { get; set; }

        /// <summary>
        /// Gets or sets the full name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the salutation.
        /// </summary>
        public string Salutation { get; set; }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        public string Position { get; set; }

        /// <summary>
        /// Gets or sets the contact numbers.
        /// </summary>
        public List<ContactNumbers> ContactNumbers { get; set; }

        /// <summary>
        /// Gets the the gender.
        /// </summary>
        public Gender Gender { get; set; }

        /// <summary>
        /// Gets or sets the udf values.
        /// </summary>
        public List<UdfValue> Udfs { get; set; }

        /// <summary>
        /// Gets or sets the linkedin id.
        /// </summary>
        public string LinkedInId { get; set; }

        /// <summary>
        /// Gets or sets the contact persons email address.
        /// </summary>
        public string EmailAddress { get; set; }

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ContactPerson"/> class.
        /// </summary>
        /// <param name="contactCode">The contact code.</param>
        /// <param name="name">The full name.</param>
        /// <param name="gender">The gender.</param>
        /// <param name="salutation">The salutation.</param>
        /// <param name="position">The position.</param>
        /// <param name="contactNumbers">The contact numbers.</param>
        /// <param name="udfs">The udf values.</param>
        /// <param name="linkedInId">The linkedin id.</param>
        /// <param name="emailAddress">The email address.</param>
        public ContactPerson(int contactCode, string name, Gender gender, string salutation, string position, List<ContactNumbers> contactNumbers, List<UdfValue> udfs, string linkedInId, string emailAddress)
        {
            // Arguments are stored unchanged. In the parameter list, gender comes before
            // salutation, unlike the property order, so keep that in mind with positional calls.
            ContactCode = contactCode;
            Name = name;
            Gender = gender;
            Salutation = salutation;
            Position = position;
            ContactNumbers = contactNumbers;
            Udfs = udfs;
            LinkedInId = linkedInId;
            EmailAddress = emailAddress;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContactPerson"/> class.
        /// </summary>
        public ContactPerson()
        {
        }

        #endregion
    }
}
