using System;
using System.IO;
using System.Windows.Forms;
using Autofac;
using Autofac.Extras.CommonServiceLocator;
using Common.Autofac.Modules;
using Microsoft.Practices.ServiceLocation;
using ServerComponent.Wizard.Control;

namespace ServerComponent.Wizard
{
    static class Program
    {
        /// <summary>
        /// The setup wizard: the Wizard for a first subscription, else Manage (GuiController).
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Setup logging (the wizard resolves ILogController through the service locator)
            var builder = new ContainerBuilder();
            builder.RegisterModule(new LogModule(Path.Combine(Application.StartupPath, @"Eventlog", @"Eventlog.txt"))
            {
                Name = "CRM4O Wizard",
            });
            var container = builder.Build();

            // Setup simple service locator
            var csl = new AutofacServiceLocator(container);
            ServiceLocator.SetLocatorProvider(() => csl);

            Application.Run(GuiController.GetGuiToShow());
        }
    }
}
