/*
 * Carries one contact code as a request payload; the empty constructor leaves the code at 0.
 */
namespace Common.Model
{
    public class ContactPersonRequestInfo
    {
        public int ContactCode { get; set; }

        public ContactPersonRequestInfo(int contactCode)
        {
            ContactCode = contactCode;
        }

        public ContactPersonRequestInfo()
        {
        }
    }
}
