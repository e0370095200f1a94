using System.Drawing;
using System.Windows.Forms;
using ServerComponent.Shared.Control;

namespace ServerComponent.Wizard.View
{
    /// <summary>
    /// The attachment set-up of a subscription ("Setup attachments"): shows where its attachments are shared.
    /// No attachment provider is part of this program, so there is nothing to choose here.
    /// </summary>
    public class AttachmentsWizard : Form
    {
        public AttachmentsWizard(string apiKey)
        {
            var provider = SubscriptionController.GetAttachmentProviderInformationFromApiKey(apiKey);

            Text = "Setup attachments";
            ClientSize = new Size(360, 90);
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(new Label
            {
                Text = "Attachment provider: " + (provider == null ? "none" : provider.GetType().Name),
                Left = 12, Top = 12, Width = 336
            });
            var close = new Button { Text = "Close", Left = 273, Top = 55, Width = 75, DialogResult = DialogResult.OK };
            Controls.Add(close);
            AcceptButton = close;
        }
    }
}
