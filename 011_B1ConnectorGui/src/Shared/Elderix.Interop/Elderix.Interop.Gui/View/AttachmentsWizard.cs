/*
 * Shows which attachment provider a subscription has and lets the user set a folder for it. The
 * constructor looks the provider up by API key; only a FolderAttachmentProvider fills the folder
 * box, and any other provider, or none, leaves it empty. Save reloads the subscription, gives it a
 * new FolderAttachmentProvider with the typed folder, saves it under the same API key and closes
 * the dialog with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AttachmentStorage;
using ServerComponent.Shared.Control;

namespace ServerComponent.Wizard.View
{
    /// <summary>
    /// The attachment set-up of a subscription ("Setup attachments"): shows the provider where its attachments are
    /// shared and saves the folder provider (stubs/AttachmentStorage) with the folder entered, as the wizard saves the rest.
    /// </summary>
    public class AttachmentsWizard : Form
    {
        private readonly string _apiKey;
        private readonly TextBox _folder;

        public AttachmentsWizard(string apiKey)
        {
            _apiKey = apiKey;
            var provider = SubscriptionController.GetAttachmentProviderInformationFromApiKey(apiKey);
            var folderProvider = provider as FolderAttachmentProvider;

            Text = "Setup attachments";
            ClientSize = new Size(360, 120);
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(new Label
            {
                Text = "Attachment provider: " + (provider == null ? "none" : provider.GetType().Name),
                Left = 12, Top = 12, Width = 336
            });
            Controls.Add(new Label { Text = "Folder:", Left = 12, Top = 45, Width = 60 });
            _folder = new TextBox { Left = 75, Top = 42, Width = 273, Text = folderProvider == null ? string.Empty : folderProvider.Folder };
            Controls.Add(_folder);

            var save = new Button { Text = "Save", Left = 192, Top = 85, Width = 75 };
            save.Click += SaveClick;
            // Its Cancel result closes the modal form without running any save code.
            var close = new Button { Text = "Close", Left = 273, Top = 85, Width = 75, DialogResult = DialogResult.Cancel };
            Controls.AddRange(new System.Windows.Forms.Control[] { save, close });
            AcceptButton = save;
            CancelButton = close;
        }

        private void SaveClick(object sender, EventArgs e)
        {
            var subscription = SubscriptionController.GetSubscriptionFromApiKey(_apiKey);
            // Replaces whatever provider was set, of any type, with a folder provider.
            subscription.AttachmentProvider = new FolderAttachmentProvider { Folder = _folder.Text };
            SubscriptionController.AddOrUpdateSubscriptionAndSave(_apiKey, subscription);
            // Setting DialogResult on a modal form closes it and returns OK to ShowDialog.
            DialogResult = DialogResult.OK;
        }
    }
}
