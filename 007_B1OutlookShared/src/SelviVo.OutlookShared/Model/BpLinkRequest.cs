/*
 * Carries a person's name, salutation, role, gender, phone, mobile and e-mail, together with the
 * business partner card code and database they belong to. It has no transfer tag.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class BpLinkRequest : IBpLinkRequest
    {
        public string CardCode { get; set; }
        public string Database { get; set; }
        public string Name { get; set; }
        public string Salutation { get; set; }
        public string Role { get; set; }
        public Gender Gender { get; set; }
        public string Phone1 { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }

        /// <summary>
        /// Eight string arguments are assigned by position, so swapping two of them, such as phone1
        /// and mobile, compiles without warning.
        /// </summary>
        public BpLinkRequest(string cardCode, string database, string name, string salutation, string role, Gender gender, string phone1, string mobile, string email)
            : this()
        {
            CardCode = cardCode;
            Database = database;
            Name = name;
            Salutation = salutation;
            Role = role;
            Gender = gender;
            Phone1 = phone1;
            Mobile = mobile;
            Email = email;
        }

        public BpLinkRequest()
        {

        }
    }
}
