/*
 * Wraps a list of MailChimpConfiguration entries in MailChimpConfigurations; the empty constructor
 * leaves it null, and the other keeps the caller's list uncopied.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using System.Collections.Generic;

    using B1Outlook.Shared.Model.Shared;

    public class MailChimpConfigurationResponse
    {
        public List<MailChimpConfiguration> MailChimpConfigurations { get; set; }

        public MailChimpConfigurationResponse(List<MailChimpConfiguration> mailChimpConfigurations)
        {
            this.MailChimpConfigurations = mailChimpConfigurations;
        }

        public MailChimpConfigurationResponse()
        {
        }
    }
}
