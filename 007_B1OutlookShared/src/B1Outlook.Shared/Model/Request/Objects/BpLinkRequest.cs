/*
 * Bundles a card code and a database name with one person's contact details, such as name,
 * salutation, role, gender, phone, mobile and email, into one settable data object.
 */
using B1Outlook.Shared.Model.Shared;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class BpLinkRequest {
        public string CardCode { get; set; }
        public string DataBase { get; set; }
        public string Name { get; set; }
        public string Salutation { get; set; }
        public string Role { get; set; }
        public Gender Gender { get; set; }
        public string Phone1 { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }

        /// <summary>
        /// Copies each of the nine arguments to its property without validation, so null or empty
        /// strings pass through unchanged.
        /// </summary>
        public BpLinkRequest(string cardCode, string dataBase, string name, string salutation, string role, Gender gender, string phone1, string mobile, string email) {
            CardCode = cardCode;
            DataBase = dataBase;
            Name = name;
            Salutation = salutation;
            Role = role;
            Gender = gender;
            Phone1 = phone1;
            Mobile = mobile;
            Email = email;
        }

        /// <summary>
        /// Leaves every string null and Gender at its enum default until the properties are set.
        /// </summary>
        public BpLinkRequest() {}
    }
}
