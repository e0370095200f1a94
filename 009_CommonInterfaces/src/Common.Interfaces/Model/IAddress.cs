/*
 * Declares a contract of seven read-write address strings, from Name to Room, plus an AddressType
 * value from Common.Model.
 */
using Common.Model;

namespace Common.Interfaces.Model
{
    public interface IAddress
    {
        string Name { get; set; }
        string Street { get; set; }
        string ZipCode { get; set; }
        string City { get; set; }
        string Country { get; set; }
        string State { get; set; }
        string Room { get; set; }
        AddressType Type { get; set; }
    }
}
