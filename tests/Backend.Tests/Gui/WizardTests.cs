/*
 * Drives the setup wizard form without a user. RunWizard shows the wizard on its own STA thread
 * and runs a set of steps on it. The steps set its private controls through reflection (Field) and
 * call its private handlers (Invoke), the way its pages would. Meanwhile a 100 ms WinForms timer
 * on that thread records and answers each message box that opens. The first test walks a full
 * setup from a subscription file to a HANA company, then reads the saved subscription back through
 * SubscriptionController and DatabaseFactoryController. The second checks the message for an empty
 * path. Both run inside TestSubscriptions, and the shared xUnit collection keeps them from running
 * in parallel with other tests in it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Backend.Tests.Server;
using Backend.Tests.Shared;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraWizard;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;
using Xunit;
using WizardForm = ServerComponent.Wizard.View.Wizard;

namespace Backend.Tests.Gui
{
    /// <summary>
    /// The setup wizard (011) on its own code: its fields are set and its handlers called as its pages do.
    /// Needs an X display (Xvfb): WinForms under Mono opens one for every form.
    /// </summary>
    [Collection("Subscription file")]
    public class WizardTests
    {
        private const string ApiKey = "WIZARD-TEST-KEY";

        [Fact]
        public void TheWizardSavesASubscriptionThatTheServiceReads()
        {
            // The file is written to the temp folder and deleted in finally, whether the wizard
            // steps pass or fail.
            var subFile = Path.Combine(Path.GetTempPath(), "wizard-test.sub");
            File.WriteAllText(subFile, "{\"ApiKey\":\"" + ApiKey + "\",\"Username\":\"alice\",\"Name\":\"Wizard test\"," +
                                       "\"ServerUrl\":\"https://connector.example/\",\"Product\":\"SERVER_OUTLOOK\"}");
            try
            {
                using (new TestSubscriptions())
                {
                    var messages = RunWizard(wizard =>
                    {
                        // Page 1 -> 2: the subscription file is imported by the wizard's own check
                        Field<TextBox>(wizard, "tbSubscriptionFile").Text = subFile;
                        // SetNextPage runs the wizard's own page-change check, which reads the
                        // file; the username then appearing on the login page shows the import
                        // happened.
                        Field<WizardControl>(wizard, "wizardControl1").SetNextPage();
                        Assert.Equal("alice", Field<TextBox>(wizard, "tbLoginUsername").Text);

                        // Page 3: the PostgreSQL stand-in as a HANA server; page 4 lists its companies
                        var serverType = Field<ComboBox>(wizard, "comboServerType");
                        // FindStringExact returns -1 when no item matches, which would clear the
                        // selection here instead of failing.
                        serverType.SelectedIndex = serverType.FindStringExact("HANADB");
                        Field<TextBox>(wizard, "tbServer").Text = "localhost:5432";
                        Field<TextBox>(wizard, "tbUsername").Text = "sbo";
                        Field<TextBox>(wizard, "tbPassword").Text = "sbo";
                        Invoke(wizard, "GetSapDatabases");

                        // A DI user for the company, tested through the SAPbobsCOM stand-in
                        var view = Field<GridView>(wizard, "gridView2");
                        // Assertions read the list behind the grid, and the Status check below
                        // relies on the handler updating this same list.
                        var rows = (List<SapDatabase>)view.DataSource;
                        Assert.Equal("SBODEMOUS", rows.Single().Database);
                        Assert.Equal(string.Empty, rows.Single().Username);
                        view.SetRowCellValue(0, view.Columns["Username"], "manager");
                        view.SetRowCellValue(0, view.Columns["Password"], "secret");
                        // The handler is called directly with event args for the Password column,
                        // which lets the wizard test the DI user for the row and write its Status.
                        Invoke(wizard, "GridView1CellValueChanged", view, new CellValueChangedEventArgs(0, view.Columns["Password"]));
                        Assert.Equal("OK", rows.Single().Status);

                        // A new CancelEventArgs is not cancelled, so the finish handler goes on to
                        // save; any question it asks on the way is answered No by the function
                        // passed below.
                        Invoke(wizard, "WizardControl1FinishClick", Field<WizardControl>(wizard, "wizardControl1"), new CancelEventArgs());
                    }, question => DialogResult.No);

                    Assert.Contains("Subscription updated", messages);

                    // The service's reading of the file
                    SubscriptionController.ClearCache();
                    var subscription = SubscriptionController.GetSubscriptionFromApiKey(ApiKey);
                    Assert.Equal("Wizard test", subscription.Name);
                    Assert.Equal(FactoryType.Hana, subscription.FactoryType);
                    Assert.Equal(9, subscription.DatabaseType);
                    var connection = SubscriptionController.GetConnectionInformationFromApiKeyAndDatabase(ApiKey, "SBODEMOUS");
                    Assert.Equal("manager", connection.Username);
                    Assert.Equal("secret", connection.Password);
                    // The last check runs a T-SQL query through the service's data layer with the
                    // saved credentials, so it needs the same PostgreSQL database as
                    // DataLayerTests.
                    Assert.Equal("OEC Computers US", DatabaseFactoryController.GetDataLayer(ApiKey)
                        .GetValueAsString("SELECT CompnyName FROM [SBODEMOUS].dbo.OADM"));
                }
            }
            finally
            {
                File.Delete(subFile);
            }
        }

        [Fact]
        public void AnEmptySubscriptionPathGivesTheWizardsMessage()
        {
            using (new TestSubscriptions())
            {
                var messages = RunWizard(wizard =>
                {
                    Field<TextBox>(wizard, "tbSubscriptionFile").Text = string.Empty;
                    Field<WizardControl>(wizard, "wizardControl1").SetNextPage();
                    // With an empty path, the wizard stays on its welcome page instead of
                    // advancing.
                    Assert.True(Field<WelcomeWizardPage>(wizard, "welcomeWizardPage1").Visible);
                }, question => DialogResult.OK);

                Assert.Equal(new[] { "Please select a subscription file" }, messages);
                // Setup stopped on the first page, so no subscription collection file may exist.
                Assert.False(SubscriptionController.DoesSubscriptionCollectionFileExist());
            }
        }

        /// <summary>
        /// Shows the wizard (a first setup) on an STA thread, runs <paramref name="steps"/> on it, and answers each
        /// message box the wizard shows meanwhile; returns their texts.
        /// </summary>
        private static List<string> RunWizard(Action<WizardForm> steps, Func<string, DialogResult> answer)
        {
            // Fails at once with a readable reason instead of letting the first form throw without
            // a display.
            Assert.False(string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")), "The wizard needs an X display: run Xvfb and set DISPLAY");
            ServerRequests.EnsureServiceLocator();
            var messages = new List<string>();
            // Written on the wizard thread and read only after Join, which orders the write before
            // the read.
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try
                {
                    using (var wizard = new WizardForm(string.Empty))
                    using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
                    {
                        // The tick runs on the wizard thread's message loop, so it still fires
                        // while a step waits on a modal message box; setting DialogResult closes
                        // that box with the chosen answer.
                        timer.Tick += (sender, e) =>
                        {
                            // ToList takes a snapshot first, since closing a box changes
                            // Application.OpenForms while it is being walked.
                            foreach (var box in Application.OpenForms.Cast<Form>().Where(IsMessageBox).ToList())
                            {
                                var text = MessageText(box);
                                messages.Add(text);
                                box.DialogResult = answer(text);
                            }
                        };
                        timer.Start();
                        wizard.Show();
                        steps(wizard);
                        timer.Stop();
                    }
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
            });
            // WinForms forms and dialogs need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Waits at most two minutes, so a wizard stuck on an unanswered dialog fails the test
            // instead of hanging the run.
            Assert.True(thread.Join(TimeSpan.FromMinutes(2)), "The wizard did not finish");
            if (failure != null)
            {
                // Wraps the wizard thread's exception, keeping it as the inner exception so its
                // own stack trace is not lost.
                throw new Exception("The wizard failed: " + failure.Message, failure);
            }
            return messages;
        }

        // Mono's message box is a form of its own (MessageBoxForm) that keeps its text in msgbox_text.
        private static bool IsMessageBox(Form form)
        {
            // Any visible form whose type name contains MessageBox counts, which covers Mono's
            // MessageBoxForm; hidden forms are skipped.
            return form.Visible && form.GetType().Name.Contains("MessageBox");
        }

        private static string MessageText(Form box)
        {
            // If the private field is absent, the form's caption is returned instead.
            var text = box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            return text == null ? box.Text : (string)text.GetValue(box);
        }

        private static T Field<T>(WizardForm wizard, string name)
        {
            // An unknown name makes GetField return null, and the call then throws
            // NullReferenceException.
            return (T)typeof(WizardForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(wizard);
        }

        private static void Invoke(WizardForm wizard, string method, params object[] arguments)
        {
            try
            {
                typeof(WizardForm).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(wizard, arguments);
            }
            catch (TargetInvocationException ex)
            {
                // Rethrows the handler's own exception rather than the reflection wrapper, so a
                // failing step shows its real cause; the rethrown stack trace starts here.
                throw ex.InnerException;
            }
        }
    }
}
