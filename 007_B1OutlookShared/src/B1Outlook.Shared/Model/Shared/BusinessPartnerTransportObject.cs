/*
 * Carries one business partner between layers: the ITransportObject fields, numbering series,
 * type, group, currency, tax id, contact details, salesperson code, remarks, addresses and contact
 * persons. The class has only the implicit parameterless constructor, so every field is set
 * through its property.
 */
using B1Outlook.Shared.Model.Request.Objects;
using System.Collections.Generic;
using B1Outlook.Shared.Model.Response.Objects;

namespace B1Outlook.Shared.Model.Shared
{
    public class BusinessPartnerTransportObject : ITransportObject
    {
        /// <summary>
        /// Holds Remarks with each CRLF collapsed to CR, or null.
        /// </summary>
        private string _remarks = null;


		public string DataBase { get; set; }
		public string CardCode { get; set; }
		public string CardName { get; set; }
		public int ContactCode { get; set; }
		public List<UdfUpdateRequest> UdfUpdateRequests { get; set; }
		public List<UdfValue> UdfValues { get; set; }

		public string DefaultContactName { get; set; }
        public NumberingSeries NumberingSeries { get; set; }
        public BusinessPartnerType Type { get; set; }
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
        /// Uses the same line-ending handling as ActivityTransportObject.Content: "a\r\nb" is
        /// stored as "a\rb" and read back as "a\r\nb".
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
        
		public List<Address> Address { get; set; }
		public List<ContactPersonTransportObject> Contacts { get; set; }
    }
}
