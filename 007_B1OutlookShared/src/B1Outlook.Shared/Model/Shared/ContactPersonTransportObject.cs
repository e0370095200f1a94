/*
 * Carries one contact person of a business partner: names, title, position, phones, e-mail,
 * gender, active flag, address, UDF data and a linked business partner. The UDF lists and the
 * partner are declared through interfaces, and Json.NET converter attributes name the converter
 * used for each of them when the object is read from or written to JSON.
 */
using Common.Interfaces.Model;
using System.Collections.Generic;
using Elderix.Utilities.Serialization;
using Newtonsoft.Json;

namespace Common.Model
{
    public class ContactPersonTransportObject : IContactPersonTransportObject
    {
		public string Database { get; set; }
		public string CardCode { get; set; }
		public string CardName { get; set; }
		public int ContactCode { get; set; }
		/// <summary>
		/// Json.NET cannot create an interface instance on its own, so deserialising these
		/// interface-typed properties relies on the named converters.
		/// </summary>
		[JsonConverter(typeof(ConcreteTypeConverter<IUdfUpdateRequest, UdfUpdateRequest>))]
		public List<IUdfUpdateRequest> UdfUpdateRequests { get; set; }
		[JsonConverter(typeof(ConcreteTypeConverter<IUdfValue, UdfValue>))]
		public List<IUdfValue> UdfValues { get; set; }

        public string ContactName { get; set; }
		public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string Title { get; set; }
        public string Position { get; set; }
        public string Phone1 { get; set; }
        public string Phone2 { get; set; }
        public string Fax { get; set; }
        public string Mobile { get; set; }
        public Gender Gender { get; set; }
        public string LinkedInId { get; set; }
        public string EmailAddress { get; set; }
        public bool Active { get; set; }
        public string Address { get; set; }
        [JsonConverter(typeof(ConcreteTypeConverter<BusinessPartnerTransportObject>))]
        public IBusinessPartnerTransportObject BusinessPartner { get; set; }
        [JsonConverter(typeof(ConcreteTypeConverter<IUdfEx, UdfEx>))]
        public List<IUdfEx> UdfExs { get; set; }
        /// <summary>
        /// A plain flag with no logic attached; it changes only when a caller sets it.
        /// </summary>
        public bool IsChanged { get; set; }
    }
}
