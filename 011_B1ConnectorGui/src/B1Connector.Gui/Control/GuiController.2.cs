/*
 * Creates the default log, then returns the management form if a subscription collection file
 * exists, otherwise the setup wizard with an empty argument.
 */
using System.Windows.Forms;
using B1Connector.Gui.View;
using B1Connector.Shared.Control;

namespace B1Connector.Gui.Control
{
    public class GuiController
    {
        public static Form GetGuiToShow()
        {
            LogController.CreateDefaultLog();

            return SubscriptionController.DoesSubscriptionCollectionFileExist()
                ? (Form) new Manage()
                : new Wizard(string.Empty);
        }
    }
}
