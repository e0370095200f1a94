/*
 * Holds one contact as settable properties: CardCode, DataBase and ContactCode locate it, and the
 * rest give Gender, title, name, position, telephone, mobile, email and LinkedIn id.
 * ContactInformationResponse carries lists of it.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using B1Outlook.Shared.Model.Shared;

    public class ContactInformation
    {
        public string CardCode { get; set; }

        public string DataBase { get; set; }


        public int ContactCode { get; set; }

        public Gender Gender { get; set; }

        public string Title { get; set; }

        public string Name { get; set; }

        public string Position { get; set; }

        public string Telephone { get; set; }

        public string Mobile { get; set; }

        public string Email { get; set; }

        public string LinkedInId { get; set; }

        public ContactInformation()
        {
        }

        /// <summary>
        /// Assigns each argument to the property of the same name. Nine of the eleven arguments are
        /// strings, seven of them in a row, so a positional swap compiles unnoticed.
        /// </summary>
        public ContactInformation(string cardCode, string dataBase, int contactCode, Gender gender, string title, string name, string position, string telephone, string mobile, string email, string linkedInId)
        {
            this.CardCode = cardCode;
            this.DataBase = dataBase;
            this.ContactCode = contactCode;
            this.Gender = gender;
            this.Title = title;
            this.Name = name;
            this.Position = position;
            this.Telephone = telephone;
            this.Mobile = mobile;
            this.Email = email;
            this.LinkedInId = linkedInId;
        }
    }
}
