/*
 * Registers the executable, when installed with "/i" in Program, as an automatically started
 * service running under the LocalSystem account.
 */
using System.Configuration.Install;
using System.ServiceProcess;

namespace B1Connector
{
    [System.ComponentModel.RunInstaller(true)]
    public partial class WindowsServiceInstaller : Installer
    {
        public WindowsServiceInstaller()
        {
            var serviceProcessInstaller = new ServiceProcessInstaller();
            var serviceInstaller = new ServiceInstaller();

            //set the privileges
            serviceProcessInstaller.Account = ServiceAccount.LocalSystem;
            // LocalSystem needs no credentials, so both are left null.
            serviceProcessInstaller.Username = null;
            serviceProcessInstaller.Password = null;

            serviceInstaller.DisplayName = "B1 Connector";
            serviceInstaller.Description = "This service enables cloud connections between SBO and Northwind Software products";
            // Must equal ConnectorService.ServiceName and the name ServerRecoveryController passes
            // to sc.
            serviceInstaller.ServiceName = "B1 Connector";
            serviceInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;

            this.Installers.Add(serviceProcessInstaller);
            this.Installers.Add(serviceInstaller);
        }
    }
}
