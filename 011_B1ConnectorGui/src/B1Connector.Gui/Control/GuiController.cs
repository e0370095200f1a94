/*
 * Picks the first window to show: the Manage form when the subscription collection file exists,
 * otherwise the Wizard with an empty string.
 */
using System.Windows.Forms;
using ServerComponent.Shared.Control;
using ServerComponent.Wizard.View;

namespace ServerComponent.Wizard.Control
{
    public static class GuiController
    {
        #region Static methods

        public static Form GetGuiToShow()
        {
            if (SubscriptionController.DoesSubscriptionCollectionFileExist())
            {
                return new Manage();
            }

            return new View.Wizard(string.Empty);
        }

        #endregion
    }
}
