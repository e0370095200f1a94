/*
 * Holds one contact person: code, name, gender, salutation, position, phone numbers, email address
 * and user-defined field values. The filled constructor copies each argument, and the
 * parameterless one leaves every reference null.
 */
using Common.Interfaces.Model;
using Elderix.Utilities.Serialization;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Common.Model
{
    public class ContactPerson
    {
        public ContactPerson(int contactCode, string name, Gender gender, string salutation, string position, List<ContactNumbers> contactNumbers, 
            List<IUdfValue> udfs, string emailAddress)
        {
            ContactCode = contactCode;
            Name = name;
            Gender = gender;
            Salutation = salutation;
            Position = position;
            ContactNumbers = contactNumbers;
            Udfs = udfs;
            EmailAddress = emailAddress;
        }

        public ContactPerson()
        {
        }

        public int ContactCode { get; set; }

        public string Name { get; set; }

        public string Salutation { get; set; }

        public string Position { get; set; }
        
        public List<ContactNumbers> ContactNumbers { get; set; }

        public Gender Gender { get; set; }

        /// <summary>
        /// The converter builds UdfValue objects when JSON is read, because the list element type
        /// is an interface.
        /// </summary>
        [JsonConverter(typeof(ConcreteTypeConverter<IUdfValue, UdfValue>))]
        public List<IUdfValue> Udfs { get; set; }

        public string EmailAddress { get; set; }
    }
}
