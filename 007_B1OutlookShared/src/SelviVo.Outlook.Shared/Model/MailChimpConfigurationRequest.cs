/*
 * Requests MailChimp configuration across several databases and stores the list as passed. The
 * list constructor chains to the parameterless one, so TransferType is QueryMailChimpConfiguration
 * after either constructor.
 */
using Common.Interfaces.Model;
using System.Collections.Generic;

namespace Common.Model
{
    public class MailChimpConfigurationRequest : IDatabaseRequest
    {
        public TransferDataType TransferType { get; set; }
        public List<string> DatabasesToGetDataFrom { get; set; }

        public MailChimpConfigurationRequest(List<string> databases)
            : this()
        {
            DatabasesToGetDataFrom = databases;
        }

        public MailChimpConfigurationRequest()
        {
            TransferType = TransferDataType.QueryMailChimpConfiguration;
        }
    }
}
