/*
 * Carries the business partner card code whose contacts a request refers to.
 */
namespace B1Outlook.Shared.Model.Shared
{
    public class BpContactsRequestInfo
    {
        public string CardCode { get; set; }

		public BpContactsRequestInfo(string cardCode)
		{
			CardCode = cardCode;
		}
		
		public BpContactsRequestInfo()
		{
		}
    }
}
