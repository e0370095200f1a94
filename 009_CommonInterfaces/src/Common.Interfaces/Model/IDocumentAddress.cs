/*
 * Six read-write strings: an address code plus street, city, zip, state code and country code.
 */
namespace Common.Interfaces.Model
{
    public interface IDocumentAddress
    {
        string Code { get; set; }
        string Street { get; set; }
        string City { get; set; }
        string Zip { get; set; }
        string StateCode { get; set; }
        string CountryCode { get; set; }
    }
}
