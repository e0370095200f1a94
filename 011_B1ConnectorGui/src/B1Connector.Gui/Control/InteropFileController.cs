using System;
using System.Linq;
using Common.Logging;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;
using ServerComponent.Worker.Control;

namespace ServerComponent.Wizard.Control
{
    /// <summary>
    /// Puts the Interop.SAPbobsCOM.dll that matches the SAP server's version beside the program, from its
    /// InteropFiles folder (the server component's DiController does the copy). A failure is only logged.
    /// </summary>
    public class InteropFileController
    {
        private readonly ILogController _log;

        public InteropFileController(ILogController log)
        {
            _log = log;
        }

        /// <summary>For the database server entered in the wizard.</summary>
        public void TryReplaceInteropFile(DatabaseInformation databaseInformation, int serverType)
        {
            try
            {
                var version = SapServerVersionController.GetSapServerVersion(databaseInformation.FactoryType,
                    DatabaseFactoryController.GetDataLayer(databaseInformation));
                Worker.Control.DiController.SetInteropFilesBasedOnDiVersion(version);
            }
            catch (Exception ex)
            {
                _log.LogMessage("Could not replace the interop file: " + ex, LogEntryType.Debug);
            }
        }

        /// <summary>For the database server of the saved subscription, as the service does when it starts.</summary>
        public void TryReplaceInteropFile()
        {
            try
            {
                var subscription = SubscriptionController.GetSubscriptionCollection().Values.FirstOrDefault();
                if (subscription != null)
                {
                    Worker.Control.DiController.SetInteropFilesBasedOnDiVersion(
                        SapServerVersionController.GetSapServerVersion(subscription.ApiKey));
                }
            }
            catch (Exception ex)
            {
                _log.LogMessage("Could not replace the interop file: " + ex, LogEntryType.Debug);
            }
        }
    }
}
