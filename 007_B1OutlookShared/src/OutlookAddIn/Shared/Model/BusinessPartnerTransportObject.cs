/*
 * Carries one business partner, with its addresses, contacts, attachments and user-defined field
 * data, between the add-in and the business system. The constructor pre-fills the collections, a
 * numbering series and 64 property flags. CreateEmptyObject builds on that with a blank code, one
 * empty bill-to address and one empty ship-to address. Remarks is stored with bare carriage
 * returns and returned with CR-LF pairs.
 */
using System.Collections.Generic;
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
    public class BusinessPartnerTransportObject : IBusinessPartnerTransportObject
    {
        /// <summary>
        /// Holds Remarks with each CR-LF pair collapsed to a single carriage return; null stays
        /// null.
        /// </summary>
        private string _remarks;

        public string Database { get; set; }

        public string GetPrimaryDisplayedValue()
        {
            return CardCode;
        }

        public string CardCode { get; set; }
        public string CardName { get; set; }
        public int ContactCode { get; set; }
        [JsonConverter(typeof(ConcreteTypeConverter<NumberingSeries>))]
        public INumberingSeries NumberingSeries { get; set; }
        public BusinessPartnerType BpType { get; set; }
        public int Group { get; set; }
        public string Currency { get; set; }
        public string FederalTaxId { get; set; }
        public string Website { get; set; }
        public string Email { get; set; }
        public string Phone1 { get; set; }
        public string Phone2 { get; set; }
        public string Fax { get; set; }
        public string Mobile { get; set; }
        public int SalespersonCode { get; set; }
        /// <summary>
        /// Same round trip as for the stored field: setting "x\r\ny" stores "x\ry", and reading
        /// returns "x\r\ny".
        /// </summary>
        public string Remarks
        {
            get
            {
                return _remarks?.Replace("\r", "\r\n");
            }
            set
            {
                _remarks = value?.Replace("\r\n", "\r");
            }
        }
        [JsonConverter(typeof(ConcreteTypeConverter<IAddress, Address>))]
        public List<IAddress> Address { get; set; }
        [JsonConverter(typeof(ConcreteTypeConverter<IContactPersonTransportObject, ContactPersonTransportObject>))]
        public List<IContactPersonTransportObject> Contacts { get; set; }
        [JsonConverter(typeof(ConcreteTypeConverter<IAttachmentModel, AttachmentModel>))]
        public List<IAttachmentModel> Attachments { get; set; }
        [JsonConverter(typeof(ConcreteTypeConverter<IUdfEx, UdfEx>))]
        public List<IUdfEx> UdfExs { get; set; }
        /// <summary>
        /// Keyed 1 to 64. The initializer creates the dictionary before the constructor body adds
        /// the keys, and Add would throw if any key were already present.
        /// </summary>
        public Dictionary<int, bool> Properties { get; set; } = new Dictionary<int, bool>();
        [JsonConverter(typeof(ConcreteTypeConverter<IUdfUpdateRequest, UdfUpdateRequest>))]
        public List<IUdfUpdateRequest> UdfUpdateRequests { get; set; } = new List<IUdfUpdateRequest>();
        [JsonConverter(typeof(ConcreteTypeConverter<IUdfValue, UdfValue>))]
        public List<IUdfValue> UdfValues { get; set; }

        /// <summary>
        /// Attachments and UdfValues are not created here and stay null until assigned.
        /// </summary>
        public BusinessPartnerTransportObject()
        {
            UdfExs = new List<IUdfEx>();
            Address = new List<IAddress>();
            Contacts = new List<IContactPersonTransportObject>();
            NumberingSeries = new NumberingSeries();

            // Every flag starts false, so after construction Properties holds keys 1 through 64.
            for (var i = 1; i <= 64; i++)
            {
                Properties.Add(i, false);
            }
        }

        /// <summary>
        /// Runs the parameterless constructor first, so the flags, contacts and numbering series
        /// are already in place. The address list that constructor made is then replaced by two
        /// blank addresses, bill-to first and ship-to second.
        /// </summary>
        public static BusinessPartnerTransportObject CreateEmptyObject()
        {
            return new BusinessPartnerTransportObject
            {
                CardCode = string.Empty,
                BpType = BusinessPartnerType.BusinessPartner,

                Address = new List<IAddress>
                    {
                        new Address(AddressType.BillTo, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty),
                        new Address(AddressType.ShipTo, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty)
                    }
            };
        }
    }
}
