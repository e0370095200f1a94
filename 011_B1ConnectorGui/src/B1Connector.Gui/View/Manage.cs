/*
 * Lists the saved subscriptions and opens the Wizard dialog for the selected one, or with a null
 * API key for a new one. Double-clicking the list and the Edit button share one handler. After
 * each wizard closes, whether saved or cancelled, the list is rebuilt from SubscriptionController
 * so changes show at once.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;

namespace ServerComponent.Wizard.View
{
    /// <summary>
    /// The subscriptions already set up: opens the Wizard for the chosen one, or for a new one.
    /// </summary>
    public class Manage : Form
    {
        private readonly ListBox _subscriptions;

        public Manage()
        {
            Text = "Subscriptions";
            ClientSize = new System.Drawing.Size(420, 240);
            StartPosition = FormStartPosition.CenterScreen;

            // DisplayMember makes each entry show the subscription's Name property instead of its
            // ToString text.
            _subscriptions = new ListBox { Left = 12, Top = 12, Width = 396, Height = 180, DisplayMember = "Name" };
            _subscriptions.DoubleClick += EditClick;

            var edit = new Button { Text = "Edit", Left = 252, Top = 204, Width = 75 };
            edit.Click += EditClick;
            var add = new Button { Text = "New", Left = 333, Top = 204, Width = 75 };
            add.Click += NewClick;

            Controls.AddRange(new System.Windows.Forms.Control[] { _subscriptions, edit, add });
            // Runs after the controls are added, so the list is filled before the form first
            // shows.
            LoadSubscriptions();
        }

        private void LoadSubscriptions()
        {
            // Assigning a new list replaces the whole binding; Values.ToList takes a snapshot of
            // the collection at this moment.
            _subscriptions.DataSource = SubscriptionController.GetSubscriptionCollection().Values.ToList();
        }

        private void EditClick(object sender, EventArgs e)
        {
            // The as-cast gives null when nothing is selected, and the click then does nothing.
            var subscription = _subscriptions.SelectedItem as Subscription;
            if (subscription != null)
            {
                ShowWizard(subscription.ApiKey);
            }
        }

        private void NewClick(object sender, EventArgs e)
        {
            ShowWizard(null);
        }

        private void ShowWizard(string apiKey)
        {
            // The using block disposes the modal wizard once ShowDialog returns.
            using (var wizard = new Wizard(apiKey))
            {
                wizard.ShowDialog(this);
            }
            LoadSubscriptions();
        }
    }
}
