/*
 * An address record with a copy method and a test for whether it holds any address text.
 */
using Common.Interfaces.Model;

namespace Common.Model {
    public class DocumentAddress : IDocumentAddress{
        public string Street { get; set; }
        public string City { get; set; }
        public string Zip { get; set; }
        public string CountryCode { get; set; }
        public string StateCode { get; set; }

        public string TaxCode { get; set; }
        public string Code { get; set; }

        public DocumentAddress(string code, string street, string city, string zip, string countryCode, string stateCode, string taxCode = null) {
            Code = code;
            Street = street;
            City = city;
            Zip = zip;
            CountryCode = countryCode;
            StateCode = stateCode;
            TaxCode = taxCode;
        }

        public DocumentAddress() { }

        /// <summary>
        /// Copies all seven fields into a new instance, so setting a property on the copy leaves
        /// this one unchanged.
        /// </summary>
        public IDocumentAddress Clone() => new DocumentAddress(Code, Street, City, Zip, CountryCode, StateCode, TaxCode);

        /// <summary>
        /// Returns true when any of Street, City, Zip, StateCode or CountryCode has non-whitespace
        /// text. Code and TaxCode do not count, so an address holding only a Code returns false.
        /// </summary>
        public bool ContainsData() => !string.IsNullOrWhiteSpace(Street) || !string.IsNullOrWhiteSpace(City) ||
                                      !string.IsNullOrWhiteSpace(Zip) || !string.IsNullOrWhiteSpace(StateCode)
                                      || !string.IsNullOrWhiteSpace(CountryCode);
    }
}
