/*
 * Names the databases for a configuration request; the constructor stores the list it receives by
 * reference, unchanged.
 */
using System.Collections.Generic;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class MailChimpConfigurationRequest {

        public List<string> DataBases { get; set; }

        public MailChimpConfigurationRequest (List<string> dataBases) {
            DataBases = dataBases;
        }

        public MailChimpConfigurationRequest() {}
    }
}
