/*
 * Holds one company's database name, address parts, local currency and seven Udf lists, one per
 * record kind, and derives from B1Data. Both constructors only store values: the full one assigns
 * each argument to the property of the same name, and the empty one leaves every member null.
 * GetAddressTechnical is the only logic and builds a one-line address from four of the address
 * fields.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class CompanyInformation : B1Data
    {
        public string Database { get; set; }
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
        public List<Udf> BusinessPartnerUdfs { get; set; }
        public List<Udf> ContactPersonUdfs { get; set; }
        public List<Udf> ActivityUdfs { get; set; }
        public List<Udf> ServiceCallUdfs { get; set; }
        public List<Udf> SalesOpportunitiesUdfs { get; set; }
        public List<Udf> AbsenceUdfs { get; set; }
        public List<Udf> DocumentHeaderUdfs { get; set; }

        /// <summary>
        /// Arguments follow the property order; each Udf list is kept by reference, so later
        /// changes to a caller's list show up here.
        /// </summary>
        public CompanyInformation(string database, string companyName, string street, string block, string building, string city, string zipCode, string county, string state, string country, string localCurrency, List<Udf> businessPartnerUdfs, List<Udf> contactPersonUdfs, List<Udf> activityUdfs, List<Udf> serviceCallUdfs, List<Udf> salesOpportunitiesUdfs, List<Udf> absenceUdfs, List<Udf> documentHeaderUdfs)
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
            BusinessPartnerUdfs = businessPartnerUdfs;
            ContactPersonUdfs = contactPersonUdfs;
            ActivityUdfs = activityUdfs;
            ServiceCallUdfs = serviceCallUdfs;
            SalesOpportunitiesUdfs = salesOpportunitiesUdfs;
            AbsenceUdfs = absenceUdfs;
            DocumentHeaderUdfs = documentHeaderUdfs;
        }

        public CompanyInformation()
        {
        }

        /// <summary>
        /// Joins Street, ZipCode, City and Country with one space each and leaves out Block,
        /// Building, County and State. With Street "S 1", ZipCode "Z9", City "C" and Country "K" it
        /// returns "S 1 Z9 C K"; a null part turns into an empty string, so a null City gives "S 1
        /// Z9  K" with two spaces.
        /// </summary>
        public string GetAddressTechnical()
        {
            return Street + " " + ZipCode + " " + City + " " + Country;
        }
    }
}
