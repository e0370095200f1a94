namespace ServerComponent.Worker.Model
{
    /// <summary>
    /// The contact person (and business partner) an email address belongs to.
    /// </summary>
    public class ContactDetails
    {
        public ContactDetails(int contactCode, string cardCode)
        {
            ContactCode = contactCode;
            CardCode = cardCode;
        }

        public int ContactCode { get; }
        public string CardCode { get; }
    }
}
