/*
 * Wraps a single error message string as a B1Data result, set by constructor or setter.
 */
using B1Outlook.Shared.Model.Response.Objects;

namespace B1Outlook.Shared.Model.Shared
{
    public class B1Error : B1Data
    {
        public string Error { get; set; }

		public B1Error(string error)
		{
			Error = error;
		}
		
		public B1Error()
		{
		}
    }
}
