/*
 * Wraps the returned MailChimp configurations. The list is stored as passed, or left null by the
 * parameterless constructor.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class MailChimpConfigurationResponse
    {
        public List<MailChimpConfiguration> MailChimpConfigurations { get; set; }

        public MailChimpConfigurationResponse(List<MailChimpConfiguration> mailChimpConfigurations)
        {
            MailChimpConfigurations = mailChimpConfigurations;
        }

        public MailChimpConfigurationResponse()
        {

        }
    }
}
