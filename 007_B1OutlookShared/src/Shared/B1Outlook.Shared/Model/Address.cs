/*
 * Holds one address and formats it for display in several shapes. Both filled constructors also
 * copy the name into OriginalName, so OriginalName keeps the starting name after Name is changed.
 * The parameterless constructor leaves every field null.
 */
using Elderix.Utilities;
using Common.IXVONIX;
using Common.Interfaces.Model;
using System;

namespace Common.Model
{
    public class Address : IAddress
    {
        public Address()
        {
        }

        /// <summary>
        /// Room is optional and defaults to an empty string; every other field takes exactly what
        /// is passed.
        /// </summary>
        public Address(AddressType type, string name, string street, string zipCode, string city,
            string state, string stateName, string country, string countryName, string room = "")
        {
            Type = type;
            Name = name;
            OriginalName = name;
            Street = street;
            ZipCode = zipCode;
            City = city;
            State = state;
            StateName = stateName;
            Country = country;
            CountryName = countryName;
            Room = room;
        }

        /// <summary>
        /// Short form with only a name, a country and a type; street, zip code, city, state and
        /// room stay null.
        /// </summary>
        public Address(string name, string country, AddressType type)
        {
            Name = name;
            Type = type;
            OriginalName = name;
            Country = country;
        }

        /// <summary>
        /// The text is whatever the GetDescription extension yields for the Type enum value.
        /// </summary>
        public string AddressAsString => Type.GetDescription();

        public string OriginalName { get; set; }

        public string City { get; set; }

        public string Country { get; set; }

        public string CountryName { get; set; }

        public string Name { get; set; }

        public string Room { get; set; }

        public string State { get; set; }

        public string StateName { get; set; }

        public string Street { get; set; }

        public AddressType Type { get; set; }

        public string ZipCode { get; set; }

        /// <summary>
        /// Joins street, zip code and city as "Street, Zip City", e.g. "Main St", "1000", "Town"
        /// gives "Main St, 1000 Town". Null parts concatenate as empty text, but the separators
        /// remain.
        /// </summary>
        public string GetAddress()
        {
            return Street + ", " + ZipCode + " " + City;
        }


        public string GetAddressSimple()
        {
            return Street;
        }

        /// <summary>
        /// Joins street, zip code, city and country name with spaces. It uses CountryName, not the
        /// Country code.
        /// </summary>
        public string GetAddressTechnical()
        {
            return Street + " " + ZipCode + " " + City + " " + CountryName;
        }

        /// <summary>
        /// Only ship-to and bill-to have a translated label; any other Type returns null, so
        /// callers must handle a null result.
        /// </summary>
        public string GetAddressTypeAsString()
        {
            switch (Type)
            {
                case AddressType.Ship_To:
                    return TranslationShared.Ship_To;
                case AddressType.Bill_To:
                    return TranslationShared.Bill_To;
            }

            return null;
        }
    }
}
