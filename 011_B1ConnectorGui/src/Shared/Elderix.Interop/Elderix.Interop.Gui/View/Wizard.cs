/*
 * Drives a four-page setup wizard that imports or reopens a subscription, checks portal
 * credentials, tests a database server connection, then lists the server's company databases so
 * each can be given working DI credentials before the set is saved. Page tags Page1 to Page4, in
 * navigation order, mark the import, login, server and database pages, and
 * WizardControl1SelectedPageChanging runs the matching check before a page is entered, cancelling
 * the move on failure. Connection settings are read fresh from the controls on every call through
 * GetSapdatabaseInformation and GetBoDataServerType. State shared between steps is the API key,
 * the imported file, the existing-configuration flag and the loaded-databases flag.
 * WizardControl1FinishClick keeps only rows whose status reads OK, saves the subscription locally,
 * then pushes the database list to the cloud.
 */
namespace ServerComponent.Wizard.View
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using Common.Control;
    using Common.Logging;
    using Control;
    using DevExpress.XtraGrid.Views.Base;
    using Microsoft.Practices.ServiceLocation;
    using DevExpress.XtraEditors;
    using DevExpress.XtraWizard;
    using SBO.DiApiErrorHelper.Model;
    using Shared.Model;
    using Shared.Control;
    using Shared.Control.Tsql;
    using Attachments;

    public partial class Wizard : XtraForm
    {
        /// <summary>
        /// Caches the database list: while true, GetSapDatabases does nothing, so entering the
        /// database page again keeps the grid and any credentials typed into it; Reload and a
        /// failed load set it back to false.
        /// </summary>
        private bool _didLoadDatabases;
        #region Constants

        /// <summary>
        /// These names must match the FieldName values of the grid columns, since cells are read
        /// and written by these names.
        /// </summary>
        private const string ColumnUsername = "Username";
        private const string ColumnPassword = "Password";
        private const string ColumnDatabase = "Database";
        private const string ColumnCompany = "Company";
        private const string ColumnStatus = "Status";

        /// <summary>
        /// Compared in WizardControl1FinishClick; only rows holding exactly this value are saved.
        /// </summary>
        private const string StatusOk = "OK";
        private const string StatusNotConnected = "Not connected";
        /// <summary>
        /// These strings must match the combo box items exactly, because GetBoDataServerType
        /// switches on the selected item text and SetServerType looks items up with
        /// FindStringExact.
        /// </summary>
        private const string Server2005 = "MSSQL 2005";
        private const string Server2008 = "MSSQL 2008";
        private const string Server2012 = "MSSQL 2012";
        private const string Server2014 = "MSSQL 2014";
        private const string Server2016 = "MSSQL 2016";
        private const string Server2017 = "MSSQL 2017";
        private const string ServerHana = "HANADB";

        /// <summary>
        /// Passed to the DI-API error details form when a company connection test fails.
        /// </summary>
        private const string Source = "CRMFO_SERVER_COMPONENT";

        #endregion

        /// <summary>
        /// Set only by ValidateSelectedSubscription; supplies name, server and product on Finish
        /// when the API key is not yet stored.
        /// </summary>
        private SubscriptionImport _subscriptionImportFile;
        /// <summary>
        /// Starts as the constructor's key and is replaced by the imported file's key once a new
        /// subscription file passes validation.
        /// </summary>
        private string _apiKey;
        /// <summary>
        /// True when the constructor's key already names a stored subscription; it blocks returning
        /// to the import page and skips file validation.
        /// </summary>
        private bool _existingConfiguration;

        /// <summary>
        /// The key may belong to no stored subscription, in which case the wizard starts on the
        /// import page.
        /// </summary>
        public Wizard(string existingApiKey)
        {
            InitializeComponent();
            _apiKey = existingApiKey;
        }

        void WizardLoad(object sender, EventArgs e)
        {
            try
            {
                // Appends the running version and the current API key to the title set by the
                // designer.
                Text = Text + " (" + VersionController.VersionAsString + ")" + " [Subscription: " + _apiKey + "]";

                // Index 2 is "MSSQL 2012" in the designer's item list; setting it also raises
                // SelectedIndexChanged, which hides the HANA note.
                comboServerType.SelectedIndex = 2;
                // Checking this raises RbPasswordConnectionCheckedChanged, which enables the user
                // name and password fields and hides the Windows authentication warning.
                RbPasswordConnection.Checked = true;

                // LoadExistingConfiguration then overwrites the defaults set just above with the
                // stored values.
                if (SubscriptionController.DoesSubscriptionApiKeyExist(_apiKey))
                {
                    LoadExistingConfiguration();
                    // The flag is set before moving on because SetNextPage raises
                    // SelectedPageChanging for the login page, and the flag is what lets that move
                    // skip subscription file validation.
                    _existingConfiguration = true;
                    // Skips the import page; with the flag set, the user cannot come back to it.
                    NavigateToPage2();
                }
                else
                {
                    LoadDefaultConfiguration();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including an unknown stored server type thrown by SetServerType,
                // lands here and the remaining start-up steps are skipped.
                var errorMessage = "Error during Wizard Startup: " + ex;
                ServiceLocator.Current.GetInstance<ILogController>().LogMessage(errorMessage, LogEntryType.Debug);
                MessageBox.Show(errorMessage);
            }
        }

        /// <summary>
        /// Suggests the local machine name as the database server for a new subscription.
        /// </summary>
        private void LoadDefaultConfiguration()
        {
            tbServer.Text = Environment.MachineName;
        }

        private void NavigateToPage2()
        {
            wizardControl1.SetNextPage();
        }

        private void LoadExistingConfiguration()
        {
            // Called only after DoesSubscriptionApiKeyExist returned true for the same key.
            var existingSubscription = SubscriptionController.GetSubscriptionFromApiKey(_apiKey);

                // Setting either radio button raises its CheckedChanged handler, which enables or
                // disables the credential fields to match.
                if (existingSubscription.DatabaseTrustedSecurity)
                {
                    RbIntegratedSecurity.Checked = true;
                }
                else
                {
                    RbPasswordConnection.Checked = true;
                }

                tbServer.Text = existingSubscription.DatabaseServer;
                tbUsername.Text = existingSubscription.SaUsername;
                tbPassword.Text = existingSubscription.SaPassword;
                CheckUseProxy.Checked = existingSubscription.UseProxy;
                tbProxyAddress.Text = existingSubscription.ProxyAddress;
                tbProxyPort.Value = existingSubscription.ProxyPort;

            // A null user name leaves the portal login box as it is.
            if (existingSubscription.Username != null)
            {
                tbLoginUsername.Text = existingSubscription.Username;
            }

            // Selects the combo item for the stored numeric server type; an unrecognised number
            // throws ArgumentOutOfRangeException.
            SetServerType(existingSubscription.DatabaseType);
        }

        /// <summary>
        /// e.Page is the page about to be shown, so each check guards entry to a page; none looks
        /// at the direction, so moving Back onto the login or server page runs the same check
        /// again. Setting e.Cancel keeps the wizard on the current page.
        /// </summary>
        private void WizardControl1SelectedPageChanging(object sender, WizardPageChangingEventArgs e)
        {
            if (e.Page.Tag.ToString() == "Page1")
            {
                if (_existingConfiguration)
                {
                    // An existing subscription cannot be re-imported, so Back from the login page
                    // is refused.
                    e.Cancel = true;
                    return;
                }
            }

            if (e.Page.Tag.ToString() == "Page2")
            {
                // With an existing configuration there is no file to validate.
                if (!_existingConfiguration && !ValidateSelectedSubscription())
                {
                    e.Cancel = true;
                    return;
                }
            }

            if (e.Page.Tag.ToString() == "Page3")
            {
                // Go to server information page if logged in
                if (!ValidateLoginDetails())
                {
                    e.Cancel = true;
                    return;
                }
            }

            if (e.Page.Tag.ToString() == "Page4")
            {
                // false suppresses the success message box; a failed connection keeps the user on
                // the server page.
                if (!TestConnection(false))
                {
                    e.Cancel = true;
                    return;
                }

                // The interop file is replaced before any DI-API use below.
                CheckAndReplaceInteropFileIfNeeded();

                // The DI-API install check runs only when no subscription has been saved yet, such
                // as the first setup on this machine.
                if (SubscriptionController.GetSubscriptionCollection().Count == 0)
                {
                    ValidateDiApiInstall();
                }

                // Returns at once when the list was already loaded, so revisiting the page keeps
                // the grid as it was.
                GetSapDatabases();

            }
        }

        /// <summary>
        /// When the DI-API is missing, the user is told and the form is closed, with the wait form
        /// shut before Close is called.
        /// </summary>
        private void ValidateDiApiInstall()
        {
            var exit = false;
            splashScreenManager1.ShowWaitForm();
            if (!DiController.IsDiApiInstalled())
            {
                MessageBox.Show("DI-API is not installed on this machine or it has incorrect platform. Please install the DI-API.");
                exit = true;
            }
            splashScreenManager1.CloseWaitForm();

            if (exit)
            {
                Close();
            }

        }

        /// <summary>
        /// Returns true only for a valid portal login for the current API key; every failure shows
        /// a message and returns false, so the page change is cancelled.
        /// </summary>
        private bool ValidateLoginDetails()
        {
            try
            {

                string errorMessage;
                bool login;
                try
                {
                    // The inner finally closes the wait form even when the login call throws,
                    // before the outer catch shows its message box.
                    splashScreenManager1.ShowWaitForm();
                    login = HttpLoginController.IsValidLogin(tbLoginUsername.Text, tbLoginPassword.Text, _apiKey, out errorMessage);
                }
                finally
                {
                    splashScreenManager1.CloseWaitForm();
                }
                if (login)
                {
                    return true;
                }
                // Falls back to a generic wrong-password text when the login call gives no error
                // message.
                MessageBox.Show(!string.IsNullOrEmpty(errorMessage)
                    ? errorMessage
                    : "Invalid password entered. Please retry.");
                return false;
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILogController>().LogMessage("ValidateLoginDetails error: " + ex, LogEntryType.Debug);
                MessageBox.Show("Could not login: " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Runs when moving from the import page to the login page for a new subscription.
        /// </summary>
        private bool ValidateSelectedSubscription()
        {
            // Rejects an empty path or a path to a missing file before trying to parse it.
            if (string.IsNullOrEmpty(tbSubscriptionFile.Text) || !File.Exists(tbSubscriptionFile.Text))
            {
                MessageBox.Show("Please select a subscription file");
                return false;
            }
            SubscriptionImport import;
            try
            {
                import = SubscriptionImportController.ImportSubscription(tbSubscriptionFile.Text);
            }
            catch (Exception ex)
            {
                // The full exception goes to the log; the user only sees a generic message.
                ServiceLocator.Current.GetInstance<ILogController>().LogMessage(ex.ToString(), LogEntryType.Debug);
                MessageBox.Show(
                    "Invalid subscription file selected. Please select a valid subscription file or re-download it.");
                return false;
            }
            if (import != null)
            {
                // A key that is already stored is refused here; existing subscriptions are reached
                // through the constructor key instead.
                if (SubscriptionController.DoesSubscriptionApiKeyExist(import.ApiKey))
                {
                    MessageBox.Show(
                        "This subscription already exist.");
                    return false;
                }

                // Prefills the portal login page and switches the wizard to the imported key,
                // which the login check and Finish then use.
                tbLoginUsername.Text = import.Username;
                _subscriptionImportFile = import;
                _apiKey = _subscriptionImportFile.ApiKey;
            }

            return true;
        }

        /// <summary>
        /// Passes the connection settings and server type code currently entered on the server
        /// page.
        /// </summary>
        private void CheckAndReplaceInteropFileIfNeeded()
        {
                var controller = new InteropFileController(ServiceLocator.Current.GetInstance<ILogController>());
                controller.TryReplaceInteropFile(GetSapdatabaseInformation(), GetBoDataServerType());
        }

        /// <summary>
        /// Fills the company grid once per load cycle; the wait form opens first and closes at the
        /// end on both paths because every exception is caught.
        /// </summary>
        private void GetSapDatabases()
        {
            splashScreenManager1.ShowWaitForm();
            var log = ServiceLocator.Current.GetInstance<ILogController>();
            try
            {
                if (!_didLoadDatabases)
                {
                    log.LogMessage("Going to load SAP databases", LogEntryType.Debug);

                    // Queries the server with the connection entered on the server page.
                    List<SapDatabase> sapDatabases = SapDatabaseController.GetSapDatabases
                    (
                        GetSapdatabaseInformation(),
                        GetBoDataServerType()
                    );

                    log.LogMessage(string.Format("Found {0} databases", sapDatabases.Count), LogEntryType.Debug);

                    // Patch interop file first before testing connections
                    if (SubscriptionController.DoesSubscriptionApiKeyExist(_apiKey))
                    {
                        // Uses the parameterless overload, unlike the call made on entering the
                        // page, which passes the connection and server type.
                        new InteropFileController(log).TryReplaceInteropFile();

                        var existingSubscription = SubscriptionController.GetSubscriptionFromApiKey(_apiKey);
                        foreach (var sapDatabase in sapDatabases)
                        {
                            // Matches by database name; saved credentials are copied only when
                            // both user name and password are non-empty, so a database saved with
                            // an empty password keeps the values the controller returned.
                            var existingDatabase = existingSubscription.SapDatabases.FirstOrDefault(x => x.Database == sapDatabase.Database);
                            if (!string.IsNullOrEmpty(existingDatabase?.Username) && !string.IsNullOrEmpty(existingDatabase.Password))
                            {
                                sapDatabase.Username = existingDatabase.Username;
                                sapDatabase.Password = existingDatabase.Password;
                                try
                                {
                                    // A successful test marks the row OK so Finish will keep it; a
                                    // failed or throwing test leaves the status as loaded.
                                    if (DiController.TestConnection(GetSapdatabaseInformation(),
                                        GetBoDataServerType(), sapDatabase.Database, sapDatabase.Username,
                                        sapDatabase.Password))
                                    {
                                        sapDatabase.Status = StatusOk;
                                    }
                                }
                                catch (Exception)
                                {
                                    // Ignore errors as the user can manually test
                                }
                            }
                        }
                    }

                    // Binding the grid to this list is what lets WizardControl1FinishClick read it
                    // back as List<SapDatabase> from the view's DataSource.
                    gridControlCompanies.DataSource = sapDatabases;
                    _didLoadDatabases = true;
                }
            }
            catch (Exception ex)
            {
                // Clears the cache flag so the next page entry or Reload tries again.
                _didLoadDatabases = false;
                log.LogMessage("Could not get SAP database list: " + ex, LogEntryType.Debug);
                MessageBox.Show("Could not get SAP database list. Please verify that the license server is correct: " + ex.Message);
            }
            splashScreenManager1.CloseWaitForm();
        }

        private void BtnTestConnectionClick(object sender, EventArgs e)
        {
            TestConnection();
        }

        /// <summary>
        /// Tests the server connection, then for MSSQL compares the selected version with the one
        /// the server reports. It returns false only when the basic connection fails; a version
        /// mismatch returns true whatever the user answers.
        /// </summary>
        private bool TestConnection(bool showOkMessage = true)
        {
            if (!TestDatabaseConnection())
            {
                return false;
            }

            var sqlInfo = GetSapdatabaseInformation();

            if (sqlInfo.FactoryType == FactoryType.MsSql)
            {
                // Check version number
                var msSqlDatabaseInformation = ConnectionController.GetMsSqlDatabaseVersion(sqlInfo);
                // A mismatch is raised only when the server version is known. The enum's integer
                // value is compared with the codes GetBoDataServerType returns: "MSSQL 2012" gives
                // 7, so a server reporting 8 triggers the prompt.
                if (
                    (msSqlDatabaseInformation.Version != SapServerTypes.Unknown)
                    &&
                    GetBoDataServerType() != (int)msSqlDatabaseInformation.Version)
                {
                    if (MessageBox.Show(string.Format("Login details OK but MSSQL version entered was incorrect.{0}- [{1}] was defined in the wizard{0}- [{2}] was dectected on the server{0}{0}Do you wish to use [{3}] instead?",Environment.NewLine, comboServerType.Text, msSqlDatabaseInformation.VersionDescription, msSqlDatabaseInformation.VersionDescription),"Wrong MSSQL version detected", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        // After this the combo matches the detected version, so the nested call
                        // passes the version check and only repeats the connection test and the
                        // success message; its result is not used.
                        SetServerType((int)msSqlDatabaseInformation.Version);

                        // Recursive test connections. Sorry for this :)
                        TestConnection(showOkMessage);
                    }

                    // Also reached when the user answers No, keeping the selected version.
                    return true;
                }

                if (showOkMessage)
                {
                    MessageBox.Show("Database connection OK");
                }
                return true;
            }
            // HANA connections get no version check.
            if (showOkMessage)
            {
                MessageBox.Show("Database connection OK");
            }

            return true;
        }

        /// <summary>
        /// Requires a server name, then asks the factory for the selected database type whether it
        /// can connect; returning from inside try still runs finally, so the wait form closes on
        /// success too.
        /// </summary>
        private bool TestDatabaseConnection()
        {
            if (string.IsNullOrEmpty(tbServer.Text))
            {
                MessageBox.Show("Please provide a server");
                return false;
            }
            splashScreenManager1.ShowWaitForm();

            string errorMessage;
            try
            {
                Exception ex;
                var sapDatabaseInformation = GetSapdatabaseInformation();
                var factory = DatabaseFactoryController.GetFactory(sapDatabaseInformation.FactoryType);
                if (factory.ConnectionController.CanConnectToDatabase(sapDatabaseInformation, out ex))
                {
                    return true;
                }

                // errorMessage is assigned only on this path, the only way to reach the message
                // box below.
                errorMessage = "Could not connect to server: " + ex.Message;
                ServiceLocator.Current.GetInstance<ILogController>().LogMessage(ex.ToString(), LogEntryType.Debug);
            }
            finally
            {
                splashScreenManager1.CloseWaitForm();
            }
            MessageBox.Show(errorMessage);
            return false;
        }

        /// <summary>
        /// Builds connection settings from the current server page controls on each call, so later
        /// edits there are picked up by the next call.
        /// </summary>
        private DatabaseInformation GetSapdatabaseInformation()
        {
            return new DatabaseInformation(
                tbUsername.Text,
                tbPassword.Text,
                tbServer.Text,
                RbIntegratedSecurity.Checked,
                GetFactoryType()
                );
        }

        private FactoryType GetFactoryType()
        {
            var serverType = GetBoDataServerType();

            var factoryType = FactoryType.MsSql;
            // Code 9 is the value GetBoDataServerType returns for "HANADB"; every other code is
            // treated as MSSQL.
            if (serverType == 9) // HANA
            {
                factoryType = FactoryType.Hana;
            }
            return factoryType;
        }

        /// <summary>
        /// Maps the selected combo text to a numeric server type code. The combo is a drop-down
        /// list given a selection in WizardLoad; with no item selected, SelectedItem is null and
        /// the ToString call throws.
        /// </summary>
        private int GetBoDataServerType()
        {
            switch (comboServerType.SelectedItem.ToString())
            {
                case Server2005:
                    return 4;
                case Server2008:
                    return 6;
                case Server2012:
                    return 7;
                case Server2014:
                    return 8;
                case Server2016:
                    return 10;
                case Server2017:
                    return 11;
                case ServerHana:
                    return 9;
                default:
                    // Reached only if the combo holds an item missing from the cases.
                    throw new Exception("Unknown server type");
            }
        }

        /// <summary>
        /// Inverse of GetBoDataServerType; changing the index raises SelectedIndexChanged, which
        /// updates the HANA note.
        /// </summary>
        private void SetServerType(int serverType)
        {
            switch (serverType)
            {
                case 4:
                    comboServerType.SelectedIndex = comboServerType.FindStringExact(Server2005);
                    break;
                case 6:
                    comboServerType.SelectedIndex = comboServerType.FindStringExact(Server2008);
                    break;
                case 7:
                    comboServerType.SelectedIndex = comboServerType.FindStringExact(Server2012);
                    break;
                case 8:
                    comboServerType.SelectedIndex = comboServerType.FindStringExact(Server2014);
                    break;
                case 10:
                    comboServerType.SelectedIndex = comboServerType.FindStringExact(Server2016);
                    break;
                case 11:
                    comboServerType.SelectedIndex = comboServerType.FindStringExact(Server2017);
                    break;
                case 9:
                    comboServerType.SelectedIndex = comboServerType.FindStringExact(ServerHana);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("serverType");
            }
        }

        private void WizardControl1CancelClick(object sender, CancelEventArgs e)
        {
            // Leaves the wizard open when the user answers No.
            if (MessageBox.Show("Are you sure you want to exit the wizard? All changes will be lost.",
                    "Are you sure?", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                Close();
            }
        }

        private void RbPasswordConnectionCheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged also fires on the button being unchecked, so each handler acts only
            // when its own button becomes checked.
            if (RbPasswordConnection.Checked)
            {
                labelWarning1.Visible = false;
                labelWarning2.Visible = false;

                tbUsername.Enabled = tbPassword.Enabled = labelUsername.Enabled = labelPassword.Enabled = true;
            }
        }

        private void RbIntegratedSecurityCheckedChanged(object sender, EventArgs e)
        {
            if (RbIntegratedSecurity.Checked)
            {
                labelWarning1.Visible = true;
                labelWarning2.Visible = true;

                // Windows authentication ignores these fields, so they are disabled while it is
                // chosen.
                tbUsername.Enabled = tbPassword.Enabled = labelUsername.Enabled = labelPassword.Enabled = false;
            }
        }

        /// <summary>
        /// Retests a company row whenever its user name or password cell is edited. Writing the
        /// Status cell raises this event again, but the field name check ignores Status edits, so
        /// it does not loop.
        /// </summary>
        private void GridView1CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            if (e.Column.FieldName == ColumnUsername || e.Column.FieldName == ColumnPassword)
            {
                var password = gridView2.GetRowCellValue(e.RowHandle, ColumnPassword)?.ToString();
                var username = gridView2.GetRowCellValue(e.RowHandle, ColumnUsername)?.ToString();
                var databasename = gridView2.GetRowCellValue(e.RowHandle, ColumnDatabase)?.ToString();
                var companyName = gridView2.GetRowCellValue(e.RowHandle, ColumnCompany)?.ToString();

                // Both values are needed; with either empty the row is marked not connected
                // without a test.
                if (!string.IsNullOrEmpty(password) && !string.IsNullOrEmpty(username))
                {
                    splashScreenManager1.ShowWaitForm();
                    var bOdataServerType = GetBoDataServerType();

                    try
                    {
                        if (DiController.TestConnection(GetSapdatabaseInformation(), bOdataServerType, databasename, username, password))
                        {
                            gridView2.SetRowCellValue(e.RowHandle, gridView2.Columns[ColumnStatus], StatusOk);
                        }
                        else
                        {
                            gridView2.SetRowCellValue(e.RowHandle, gridView2.Columns[ColumnStatus], StatusNotConnected);
                        }
                        // The wait form is closed on each branch separately because each catch
                        // shows a dialog.
                        splashScreenManager1.CloseWaitForm();
                    }
                    catch (DiApiErrorException ex)
                    {
                        splashScreenManager1.CloseWaitForm();
                        gridView2.SetRowCellValue(e.RowHandle, gridView2.Columns[ColumnStatus], StatusNotConnected);
                        var errorMessageForLog = "Could not connect to the company: " + companyName + " | Error from SAP: " + ex.Message;
                        ServiceLocator.Current.GetInstance<ILogController>().LogMessage(errorMessageForLog, LogEntryType.Debug);

                        var serverType = "MSSQL";
                        // Same HANA code as in GetFactoryType.
                        if (bOdataServerType == 9)
                        {// HANA
                            serverType = "HANA";
                        }
                        var errorMessage = new SBO.DiApiErrorHelper.View.ShowDiApiErrorDetailsForm(ex, Source, databasename, "Company: " + companyName + " (" + databasename + " - " + serverType + ")");
                        errorMessage.ShowDialog();
                    }
                    catch (Exception ex)
                    {
                        splashScreenManager1.CloseWaitForm();
                        gridView2.SetRowCellValue(e.RowHandle, gridView2.Columns[ColumnStatus], StatusNotConnected);
                        var errorMessage = "Could not connect to the company: " + companyName + " | Error from SAP: " + ex.Message;
                        // Adds a hint about the license server and ports when the error text
                        // reports this DLL initialisation failure.
                        if (errorMessage.Contains("Unable to initialize OBServerDLL.dll"))
                        {
                            errorMessage = errorMessage + ". Please make sure that the license server and port is correct. Note: HANA Database server port is normally:  30015. HANA license server port is normally: 40000";
                        }
                        ServiceLocator.Current.GetInstance<ILogController>().LogMessage(errorMessage, LogEntryType.Debug);
                        MessageBox.Show(errorMessage);
                    }
                }
                else
                {
                    gridView2.SetRowCellValue(e.RowHandle, gridView2.Columns[ColumnStatus], StatusNotConnected);
                }
            }
        }

        /// <summary>
        /// Saves the subscription with only the rows whose status is OK, then updates the cloud
        /// database list and offers a service restart.
        /// </summary>
        private void WizardControl1FinishClick(object sender, CancelEventArgs e)
        {
            splashScreenManager1.ShowWaitForm();
            List<SapDatabaseModel> apiDatabases = new List<SapDatabaseModel>();

            // Get databases from GridRows
            var data = gridView2.DataSource as List<SapDatabase>;
            // The list is null when the database page never loaded, in which case no databases are
            // collected.
            if (data != null)
            {
                foreach (var sapDatabase in data)
                {
                    if (sapDatabase.Status == StatusOk)
                    {
                        apiDatabases.Add(new SapDatabaseModel(
                            sapDatabase.Database,
                            sapDatabase.Company,
                            sapDatabase.Username,
                            sapDatabase.Password));
                    }
                }
            }

            if (apiDatabases.Count == 0)
            {
                // The default button is No, so pressing Enter cancels Finish and keeps the wizard
                // open.
                if (MessageBox.Show("No databases information have been defined to be included in CRM for Outlook. Normally you need at least one. Continue anyway?", "No databases configured", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.No)
                {
                    splashScreenManager1.CloseWaitForm();
                    e.Cancel = true;
                    return;
                }
            }

            IAttachmentProvider attachmentProvider = null;
            string subscriptionName;
            string subscriptionServer;
            string subscriptionProduct;

            // An existing subscription keeps its name, server, product and attachment provider; a
            // new one takes these from the imported file and has no attachment provider.
            if (SubscriptionController.DoesSubscriptionApiKeyExist(_apiKey))
            {
                var subscription = SubscriptionController.GetSubscriptionFromApiKey(_apiKey);
                subscriptionName = subscription.Name;
                subscriptionServer = subscription.Server;
                subscriptionProduct = subscription.Product;

                attachmentProvider = subscription.AttachmentProvider;
            }
            else
            {
                subscriptionName = _subscriptionImportFile.Name;
                subscriptionServer = _subscriptionImportFile.ServerUrl;
                subscriptionProduct = _subscriptionImportFile.Product;
            }

            var factoryType = GetFactoryType();

            var subscription2 = new Subscription(_apiKey,
                    tbLoginUsername.Text,
                    subscriptionName,
                    subscriptionProduct,
                    subscriptionServer,

                    tbServer.Text, tbUsername.Text, tbPassword.Text, GetBoDataServerType(), CheckUseProxy.Checked, tbProxyAddress.Text, Convert.ToInt32(tbProxyPort.Value),
                    RbIntegratedSecurity.Checked,
                    factoryType,
                    apiDatabases,
                    attachmentProvider
                );
            // Saved before the cloud update, so a failure in that update does not undo the local
            // save.
            SubscriptionController.AddOrUpdateSubscriptionAndSave(_apiKey, subscription2);

            // Update cloud databases
            try
            {
                List<ApiDatabaseViewModel> updateDatabases = new List<ApiDatabaseViewModel>();
                foreach (var sapDatabase in apiDatabases)
                {
                    updateDatabases.Add(new ApiDatabaseViewModel(sapDatabase.Database, sapDatabase.Company));
                }

                string updateDatabasesErrorMessage;
                // Sends database and company names only, authenticated with the portal credentials
                // from the login page.
                ApiDatabaseController.UpdateDatabases(
                    new ApiUpdateDatabaseViewModel(tbLoginUsername.Text,
                        tbLoginPassword.Text, _apiKey, updateDatabases), out updateDatabasesErrorMessage);
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILogController>().LogMessage("Could not update cloud databases: " + ex, LogEntryType.Debug);
                MessageBox.Show("Could not update cloud databases: " + ex.Message);
            }

            splashScreenManager1.CloseWaitForm();
            MessageBox.Show("Subscription updated");

            // The saved settings are pushed to the running service only on Yes.
            if (MessageBox.Show("Do you want to restart the service now?", "Service restart", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                PipeController.ReloadServerSettings();
            }

            Close();
        }

        private void BtnTestProxyClick(object sender, EventArgs e)
        {
            // Uses the address and port fields as entered, whether or not Use proxy is ticked.
            var proxy = Shared.Control.Proxy.GetWebProxy(tbProxyAddress.Text, Convert.ToInt32(tbProxyPort.Value));
            if (Shared.Control.Proxy.TestProxy(proxy))
            {
                MessageBox.Show("Proxy OK");
            }
            else
            {
                MessageBox.Show("Proxy error, could not get find google using the supplied information");
            }
        }

        private void BtnSelectSubscriptionClick(object sender, EventArgs e)
        {
            // Only fills the path box; the file is read and checked when the user moves to the
            // next page.
            OpenFileDialog openFileDialog = new OpenFileDialog {Filter = @"(*.sub)|*.sub"};

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                tbSubscriptionFile.Text = openFileDialog.FileName;
            }
        }

        private void BtnReloadDatabasesClick(object sender, EventArgs e)
        {
            // Clearing the flag forces GetSapDatabases to query again, discarding credentials
            // typed into the grid.
            _didLoadDatabases = false;
            GetSapDatabases();
        }

        private void comboServerType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Shows the HANA port note only when the selected type maps to the HANA factory.
            LabelNoteHana.Visible = GetFactoryType() == FactoryType.Hana;
        }

        private void linkLabelPortal_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens the portal address with the system's default handler.
            Process.Start("https://portal.supplier.example");
        }
        private void linkLabelforgotPortalPassword_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start("https://portal.supplier.example/Account/ForgotPassword");
        }

        private void buttonHelpServer_Click(object sender, EventArgs e)
        {
            // Shows the same text as the button's tooltip, loaded from the form resources.
            MessageBox.Show(toolTipHelp.GetToolTip(buttonHelpServer));
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Only a stored subscription can set up attachments; a newly imported one is not
            // stored until Finish.
            if (SubscriptionController.DoesSubscriptionApiKeyExist(_apiKey))
            {
                var subscription = SubscriptionController.GetSubscriptionFromApiKey(_apiKey);
                var view = new AttachmentsWizard(subscription.ApiKey);
                view.ShowDialog();
            }
            else
            {
                MessageBox.Show("No suitable subscription found!");
            }
            
        }

        private void wizardControl1_SelectedPageChanged(object sender, DevExpress.XtraWizard.WizardPageChangedEventArgs e)
        {
            // Puts the cursor in the first empty field on the login page, such as the password
            // when the import already filled in the user name.
            if (e.Page.Tag.ToString() == "Page2")
            {
                if (string.IsNullOrEmpty(tbLoginUsername.Text))
                {
                    tbLoginUsername.Focus();
                }
                else
                {
                    tbLoginPassword.Focus();
                }
            }
        }
    }
}
