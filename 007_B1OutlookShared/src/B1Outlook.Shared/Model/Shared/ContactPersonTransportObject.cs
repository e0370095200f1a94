using B1Outlook.Shared.Model.Request.Objects;
using System.Collections.Generic;
using B1Outlook.Shared.Model.Response.Objects;

namespace B1Outlook.Shared.Model.Shared
{
    public class ContactPersonTransportObject : ITransportObject
    {
		public string DataBase { get; set; }
		public string CardCode { get; set; }
		public string CardName { get; set; }
		public int ContactCode { get; set; }
		public List<UdfUpdateRequest> UdfUpdateRequests { get; set; }
		public List<UdfValue> UdfValues { get; set; }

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
    }
}
