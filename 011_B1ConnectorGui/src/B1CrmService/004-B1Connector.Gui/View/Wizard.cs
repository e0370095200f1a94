/*
 * Drives a four-page setup wizard that builds or edits one subscription and saves it. Each page is
 * tagged Page1 to Page4, and WizardControl1SelectedPageChanging checks the page being entered: the
 * subscription file before the portal login page, the portal login before the server setup page,
 * and the database connection before the companies page. Values are read straight from the form
 * controls whenever they are needed, so GetSapdatabaseInformation and GetBoDataServerType always
 * reflect what is on screen at that moment. Finishing keeps only companies whose grid Status is
 * OK, stores the subscription locally, sends the company list to the remote API and can ask the
 * service to reload its settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using B1Connector.Gui.Control;
using B1Connector.Interface.Model;
using B1Connector.Shared.Control;
using B1Connector.Shared.Control.Tsql;
using B1Connector.Shared.Model;
using B1Outlook.Shared.Control;
using B1Outlook.Shared.Model;
using Elderix.Logging;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Base;
using SBO.DataAccess;
using SubscriptionImportController = B1Connector.Shared.Control.SubscriptionImportController;

namespace B1Connector.Gui.View
{
    public partial class Wizard : XtraForm
    {
        /// <summary>
        /// These must match the FieldName values of the grid columns set up in the designer,
        /// because cell reads and writes look columns up by these strings.
        /// </summary>
        private const string ColumnUsername = "Username";
        private const string ColumnPassword = "Password";
        private const string ColumnDatabase = "Database";
        private const string ColumnCompany = "Company";
        private const string ColumnStatus = "Status";

        /// <summary>
        /// StatusOk is the only value that WizardControl1FinishClick accepts when it picks which
        /// companies to save.
        /// </summary>
        private const string StatusOk = "OK";
        private const string StatusNotConnected = "Not connected";

        /// <summary>
        /// These must equal the combo box items exactly, because GetBoDataServerType switches on
        /// the selected text and SetServerType finds items with FindStringExact.
        /// </summary>
        private const string Server2005 = "MSSQL 2005";
        private const string Server2008 = "MSSQL 2008";
        private const string Server2012 = "MSSQL 2012";
        private const string Server2014 = "MSSQL 2014";
        private const string ServerHana = "HANADB";

        /// <summary>
        /// Caches the company list across visits to the database page; BtnReloadDatabasesClick and
        /// a failed load clear it so the next call fetches the list again.
        /// </summary>
        private bool _didLoadDatabases = false;
        /// <summary>
        /// Set only when a subscription file validates; WizardControl1FinishClick reads name,
        /// server and product from it when the API key is not yet stored.
        /// </summary>
        private SubscriptionImport _subscriptionImportFile;
        /// <summary>
        /// Starts as the constructor argument and is replaced by the imported file's key once
        /// ValidateSelectedSubscription accepts a new file.
        /// </summary>
        private string _apiKey;
        /// <summary>
        /// When true, the file import page is skipped and the wizard cannot return to it.
        /// </summary>
        private bool _existingConfiguration;

        /// <summary>
        /// Whether the wizard edits an existing setup or creates a new one is decided in
        /// WizardLoad, by checking whether this key is already stored.
        /// </summary>
        public Wizard(string existingApiKey)
        {
            InitializeComponent();
            _apiKey = existingApiKey;
        }

        private void WizardLoad(object sender, EventArgs e)
        {
            try
            {
                // Appends the version and the current key to the caption set in the designer.
                Text = Text + string.Format(" ({0}) [Subscription: {1}]", VersionController.VersionAsString, _apiKey);
                // Index 2 selects "MSSQL 2012". Setting it also raises
                // comboServerType_SelectedIndexChanged, which hides the HANA note for this choice.
                comboServerType.SelectedIndex = 2;
                // Sets the default login mode first; LoadExistingConfiguration may switch it to
                // integrated security afterwards.
                RbPasswordConnection.Checked = true;

                if (SubscriptionController.DoesSubscriptionApiKeyExist(_apiKey))
                {
                    // The flag has to be set before NavigateToPage2, because moving to Page2 runs
                    // the page-changing check, and the check skips subscription file validation
                    // only while _existingConfiguration is true.
                    LoadExistingConfiguration();
                    _existingConfiguration = true;
                    NavigateToPage2();
                }
                else
                {
                    LoadDefaultConfiguration();
                }
            }
            catch (Exception ex)
            {
                var sError = "Error during Wizard Startup: " + ex;
                Log.WriteDefaultLogEntry(sError);
                MessageBox.Show(sError);
            }
        }

        /// <summary>
        /// Defaults both server fields to the local machine, with the same :30000 license port
        /// suffix that TbServerLeave adds.
        /// </summary>
        private void LoadDefaultConfiguration()
        {
            tbServer.Text = Environment.MachineName;
            tbLicenseServer.Text = Environment.MachineName + ":30000";
        }

        private void NavigateToPage2()
        {
            // Moves forward one page and so raises WizardControl1SelectedPageChanging for the
            // target page, just as pressing Next would.
            wizardControl1.SetNextPage();
        }

        /// <summary>
        /// Copies every stored connection, proxy and login value back into the controls, so later
        /// steps read them exactly as if the user had typed them.
        /// </summary>
        private void LoadExistingConfiguration()
        {
            Subscription subscription = SubscriptionController.GetSubscriptionFromApiKey(_apiKey);
            if (subscription.DatabaseTrustedSecurity)
            {
                RbIntegratedSecurity.Checked = true;
            }
            else
            {
                RbPasswordConnection.Checked = true;
            }

            tbServer.Text = subscription.DatabaseServer;
            tbUsername.Text = subscription.SaUsername;
            tbPassword.Text = subscription.SaPassword;
            tbLicenseServer.Text = subscription.LicenseServer;
            CheckUseProxy.Checked = subscription.UseProxy;
            tbProxyAddress.Text = subscription.ProxyAddress;
            tbProxyPort.Value = subscription.ProxyPort;

            // Previous subscription files did not have username
            if (subscription.Username != null)
            {
                tbLoginUsername.Text = subscription.Username;
            }

            // Throws ArgumentOutOfRangeException when the stored database type is not one of the
            // five handled codes; WizardLoad catches this and reports it.
            SetServerType(subscription.DatabaseType);
        }

        private void WizardControl1SelectedPageChanging(object sender,
            DevExpress.XtraWizard.WizardPageChangingEventArgs e)
        {
            // The Tag of the page being entered selects the check. The check runs in either
            // direction, so going Back from the database page to the setup page also re-checks the
            // portal login.
            var index = e.Page.Tag.ToString();
            switch (index)
            {
                case "Page1":
                {
                    if (_existingConfiguration)
                    {
                        e.Cancel = true;
                    }
                    break;
                }
                case "Page2":
                {
                    // For an existing configuration no file was imported, so only new setups need
                    // a valid and unused subscription file.
                    if (!_existingConfiguration && !ValidateSelectedSubscription())
                    {
                        e.Cancel = true;
                    }
                    break;
                }
                case "Page3":
                {
                    if (!ValidateLoginDetails())
                    {
                        e.Cancel = true;
                    }
                    break;
                }
                case "Page4":
                {
                    // Passing false suppresses the "connection OK" box, so moving forward stays
                    // quiet unless there is a problem.
                    if (!TestConnection(false))
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        // An empty stored collection means this is the first subscription on the
                        // machine, so the interop setup is done only then.
                        if (SubscriptionController.GetSubscriptionCollection().Count == 0)
                        {
                            MoveCorrectInteropForFirstTimeUsage();
                        }

                        GetSapDatabases();
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Reads the server's version through a data layer built from the current form values,
        /// chooses interop files to match it, and then checks that DI-API is present. If DI-API is
        /// missing it closes the wizard after the wait form is gone.
        /// </summary>
        private void MoveCorrectInteropForFirstTimeUsage()
        {
            DatabaseInformation databaseInformation = GetSapdatabaseInformation();
            DataLayerInstance dataLayer = DatabaseFactoryController.GetDataLayer(databaseInformation);
            var serverVersion = B1Outlook.Server.Control.SapServerVersionController.GetSapServerVersion(
                        databaseInformation.FactoryType, dataLayer);

            B1Outlook.Server.Control.DiController.SetInteropFilesBasedOnDiVersion(serverVersion);

            bool shouldClose = false;
            splashScreenManager1.ShowWaitForm();

            if (!DiController.IsDiApiInstalled())
            {
                MessageBox.Show("DI-API is not installed on this machine or it has incorrect platform. Please install the x32 bit DI-API.");
                shouldClose = true;
            }

            splashScreenManager1.CloseWaitForm();

            if (shouldClose)
            {
                Close();
            }
        }

        /// <summary>
        /// Checks the portal login for the current API key. The inner finally closes the wait form
        /// before any message box is shown, including on the early return true.
        /// </summary>
        private bool ValidateLoginDetails()
        {
            try
            {
                string message;
                try
                {
                    splashScreenManager1.ShowWaitForm();
                    if (HttpLoginController.IsValidLogin(tbLoginUsername.Text,
                                                                  tbLoginPassword.Text,
                                                                  _apiKey, out message))
                    {
                        return true;
                    }
                }
                finally
                {
                    splashScreenManager1.CloseWaitForm();
                }

                // Shows the server's own message when one came back, otherwise a generic
                // wrong-password text.
                if (!string.IsNullOrEmpty(message))
                {
                    MessageBox.Show(message);
                }
                else
                {
                    MessageBox.Show("Invalid password entered. Please retry.");
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.WriteDefaultLogEntry("ValidateLoginDetails error: " + ex);
                MessageBox.Show("Could not login: " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Returns false, with a message, for an empty or missing path, an unreadable file, or a
        /// key that is already stored. On success it fills in the portal username and takes over
        /// the file's API key.
        /// </summary>
        private bool ValidateSelectedSubscription()
        {
            if (string.IsNullOrEmpty(tbSubscriptionFile.Text) || !File.Exists(tbSubscriptionFile.Text))
            {
                MessageBox.Show("Please select a subscription file");
                return false;
            }

            SubscriptionImport subscription;
            try
            {
                subscription = SubscriptionImportController.ImportSubscription(tbSubscriptionFile.Text);
            }
            catch (Exception ex)
            {
                Log.WriteDefaultLogEntry(ex.ToString());
                MessageBox.Show("Invalid subscription file selected. Please select a valid subscription file or re-download it.");
                return false;
            }

            if (subscription != null)
            {
                if (SubscriptionController.DoesSubscriptionApiKeyExist(subscription.ApiKey))
                {
                    MessageBox.Show("This subscription already exist.");
                    return false;
                }

                tbLoginUsername.Text = subscription.Username;
                _subscriptionImportFile = subscription;
                _apiKey = _subscriptionImportFile.ApiKey;
            }

            return true;
        }

        /// <summary>
        /// Loads the company list once per cache cycle and binds it to the grid as a
        /// List&lt;Model.SapDatabase&gt;. WizardControl1FinishClick relies on that exact type when
        /// it reads gridView2.DataSource.
        /// </summary>
        private void GetSapDatabases()
        {
            splashScreenManager1.ShowWaitForm();
            try
            {
                if (!_didLoadDatabases)
                {
                    Log.WriteDefaultLogEntry("Going to load SAP databases");
                    List<Model.SapDatabase> databases = SapDatabaseController.GetSapDatabases(GetSapdatabaseInformation(), GetBoDataServerType());
                    Log.WriteDefaultLogEntry(string.Format("Found {0} databases", databases.Count));

                    // When editing, stored per-company credentials are matched by database name
                    // and retested, so companies that worked before show OK without being typed
                    // again.
                    if (SubscriptionController.DoesSubscriptionApiKeyExist(_apiKey))
                    {
                        Subscription subscription = SubscriptionController.GetSubscriptionFromApiKey(_apiKey);
                        foreach (var sapDatabase in databases)
                        {
                            var previousSapDatabase = subscription.SapDatabases.FirstOrDefault(x => x.Database == sapDatabase.Database);
                            // Only entries with both a username and a password are carried over
                            // and tested.
                            if (previousSapDatabase != null && !String.IsNullOrEmpty(previousSapDatabase.Username) && !String.IsNullOrEmpty(previousSapDatabase.Password))
                            {
                                sapDatabase.Username = previousSapDatabase.Username;
                                sapDatabase.Password = previousSapDatabase.Password;

                                try
                                {
                                    if (DiController.TestConnection(GetSapdatabaseInformation(),
                                                                    GetBoDataServerType(),
                                                                    sapDatabase.Database,
                                                                    sapDatabase.Username,
                                                                    sapDatabase.Password,
                                                                    tbLicenseServer.Text))
                                    {
                                        sapDatabase.Status = StatusOk;
                                    }
                                }
                                catch { }
                            }
                        }
                    }

                    gridControlCompanies.DataSource = databases;
                    _didLoadDatabases = true;
                }
            }
            catch (Exception ex)
            {
                // Clearing the flag lets the next entry to the page or a Reload press try the
                // fetch again.
                _didLoadDatabases = false;
                Log.WriteDefaultLogEntry("Could not get SAP database list: " + ex);
                MessageBox.Show("Could not get SAP database list. Please verify that the license server is correct: " + ex.Message);
            }
            splashScreenManager1.CloseWaitForm();
        }

        /// <summary>
        /// Fills the license server only when it is empty and the server has no port. For example,
        /// "SRV01" gives "SRV01:30000", while "SRV01:30015" or an already filled license box is
        /// left alone.
        /// </summary>
        private void TbServerLeave(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(tbLicenseServer.Text) && !string.IsNullOrEmpty(tbServer.Text) && !tbServer.Text.Contains(":"))
            {
                tbLicenseServer.Text = String.Format("{0}:{1}", tbServer.Text, 30000);
            }          
        }

        private void BtnTestConnectionClick(object sender, EventArgs e)
        {
            TestConnection();
        }

        /// <summary>
        /// Runs the basic connection test first. For MSSQL it then compares the detected server
        /// version with the selected code, which only works if SapServerTypes uses the same numbers
        /// that GetBoDataServerType returns.
        /// </summary>
        private bool TestConnection(bool showOkMessage = true)
        {
            if (!TestDatabaseConnection())
            {
                return false;
            }

            DatabaseInformation databaseInformation = GetSapdatabaseInformation();

            if (databaseInformation.FactoryType == FactoryType.Mssql)
            {
                MsSqlDatabaseInformation msSqlDatabaseInformation = ConnectionController.GetMsSqlDatabaseVersion(databaseInformation);
                // Unknown versions are not questioned. Example: "MSSQL 2012" gives 7, and if the
                // server reports a version whose enum value is 8, the user is asked whether to
                // switch.
                if (msSqlDatabaseInformation.Version != SapServerTypes.Unknown && GetBoDataServerType() != (int)msSqlDatabaseInformation.Version)
                {
                    DialogResult dialogResult = MessageBox.Show(
                        String.Format("Login details OK but MSSQL version entered was incorrect.{0}" +
                                      "- [{1}] was defined in the wizard{0}" +
                                      "- [{2}] was dectected on the server{0}{0}" +
                                      "Do you wish to use [{3}] instead?",
                                      Environment.NewLine, comboServerType.Text, msSqlDatabaseInformation.VersionDescription,
                                      msSqlDatabaseInformation.VersionDescription),
                                      "Wrong MSSQL version detected",
                                      MessageBoxButtons.YesNo);

                    if (dialogResult == DialogResult.Yes)
                    {
                        // Switching the combo changes GetBoDataServerType and GetFactoryType, so
                        // the test runs again with the corrected type.
                        SetServerType((int) msSqlDatabaseInformation.Version);
                        TestConnection(showOkMessage);
                    }
                    // Returns true after the prompt whether the user chose Yes or No, since the
                    // login itself succeeded.
                    return true;
                }
                if (showOkMessage)
                {
                    MessageBox.Show("Database connection OK");
                }
                return true;
            }

            if (showOkMessage)
            {
                MessageBox.Show("Database connection OK");
            }
            return true;
        }

        /// <summary>
        /// Requires both server fields, then asks the factory for the selected database kind
        /// whether it can connect. The wait form is closed in finally before the error box appears.
        /// </summary>
        private bool TestDatabaseConnection()
        {
            if (string.IsNullOrEmpty(tbServer.Text))
            {
                MessageBox.Show("Please provide a server");
                return false;
            }

            if (string.IsNullOrEmpty(tbLicenseServer.Text))
            {
                MessageBox.Show("Please provide a license server");
                return false;
            }

            string message;
            splashScreenManager1.ShowWaitForm();
            try
            {
                Exception connectionException;
                DatabaseInformation info = GetSapdatabaseInformation();
                if (DatabaseFactoryController.GetFactory(info.FactoryType).ConnectionController.CanConnectToDatabase(info, out connectionException))
                {
                    return true;
                }

                message = "Could not connect to server: " + connectionException.Message;
                Log.WriteDefaultLogEntry(connectionException.ToString());
            }
            finally
            {
                splashScreenManager1.CloseWaitForm();
            }

            MessageBox.Show(message);
            return false;
        }

        /// <summary>
        /// Builds a new object from the current controls on every call. Username and password are
        /// passed even when integrated security is checked.
        /// </summary>
        private DatabaseInformation GetSapdatabaseInformation()
        {
            return new DatabaseInformation(
                tbUsername.Text, tbPassword.Text, tbServer.Text, 
                RbIntegratedSecurity.Checked, GetFactoryType());
        }

        /// <summary>
        /// Only code 9 maps to HANA; every other valid code is treated as MSSQL.
        /// </summary>
        private FactoryType GetFactoryType()
        {
            var databaseVersion = GetBoDataServerType();
            var factoryType = FactoryType.Mssql;

            // 9: Hana
            if (databaseVersion == 9)
            {
                factoryType = FactoryType.Hana;
            }

            return factoryType;
        }

        /// <summary>
        /// Maps the combo text to the numeric server type code stored in the subscription, for
        /// example "MSSQL 2014" gives 8. Any other text throws.
        /// </summary>
        private int GetBoDataServerType()
        {
            var serverType = comboServerType.SelectedItem.ToString();
            switch (serverType)
            {
                case Server2005:
                    return 4;
                case Server2008:
                    return 6;
                case Server2012:
                    return 7;
                case Server2014:
                    return 8;
                case ServerHana:
                    return 9;
                default:
                    throw new Exception("Unknown server type");
            }
        }

        /// <summary>
        /// Reverses GetBoDataServerType through the SapServerTypes enum and selects the matching
        /// combo item, which in turn raises comboServerType_SelectedIndexChanged.
        /// </summary>
        private void SetServerType(int serverType)
        {
            switch (serverType)
            {
                case (int) SapServerTypes.MsSql2005:
                    comboServerType.SelectedIndex = comboServerType.FindStringExact(Server2005);
                    break;
                case (int) SapServerTypes.MsSql2008:
                    comboServerType.SelectedIndex = comboServerType.FindStringExact(Server2008);
                    break;
                case (int) SapServerTypes.MsSql2012:
                comboServerType.SelectedIndex = comboServerType.FindStringExact(Server2012);
                break;
                case (int) SapServerTypes.MsSql2014:
                comboServerType.SelectedIndex = comboServerType.FindStringExact(Server2014);
                break;
                case (int) SapServerTypes.Hana:
                comboServerType.SelectedIndex = comboServerType.FindStringExact(ServerHana);
                break;
                default:
                    throw new ArgumentOutOfRangeException("serverType");
            }
        }

        /// <summary>
        /// Closes only after Yes; nothing is saved, because saving happens only in
        /// WizardControl1FinishClick.
        /// </summary>
        private void WizardControl1CancelClick(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (MessageBox.Show("Are you sure you want to exit the wizard? All changes will be lost.", "Are you sure?", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                Close();
            }
        }

        /// <summary>
        /// CheckedChanged fires both for the radio that is cleared and for the one that is set, so
        /// each handler acts only when its own button becomes checked.
        /// </summary>
        private void RbPasswordConnectionCheckedChanged(object sender, EventArgs e)
        {
            if (RbPasswordConnection.Checked)
            {
                labelWarning1.Visible = false;
                labelWarning2.Visible = false;
                tbUsername.Enabled = true;
                tbPassword.Enabled = true;
                labelUsername.Enabled = true;
                labelPassword.Enabled = true;
            }
        }

        private void RbIntegratedSecurityCheckedChanged(object sender, EventArgs e)
        {
            if (RbIntegratedSecurity.Checked)
            {
                labelWarning1.Visible = true;
                labelWarning2.Visible = true;
                tbUsername.Enabled = false;
                tbPassword.Enabled = false;
                labelUsername.Enabled = false;
                labelPassword.Enabled = false;
            }
        }

        /// <summary>
        /// Retests a company whenever its username or password cell is edited and writes OK or Not
        /// connected into the Status cell. The field filter also stops the Status writes here from
        /// starting this test again.
        /// </summary>
        private void GridView1CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            if (e.Column.FieldName == ColumnUsername || e.Column.FieldName == ColumnPassword)
            {
                string password = Convert.ToString(gridView2.GetRowCellValue(e.RowHandle, ColumnPassword));
                string username = Convert.ToString(gridView2.GetRowCellValue(e.RowHandle, ColumnUsername));
                string database = Convert.ToString(gridView2.GetRowCellValue(e.RowHandle, ColumnDatabase));
                string company = Convert.ToString(gridView2.GetRowCellValue(e.RowHandle, ColumnCompany));

                // A row with either credential empty is marked Not connected without calling
                // DI-API.
                if (!string.IsNullOrEmpty(password) && !string.IsNullOrEmpty(username))
                {
                    splashScreenManager1.ShowWaitForm();
                    try
                    {
                        if (DiController.TestConnection(
                            GetSapdatabaseInformation(),
                            GetBoDataServerType(),
                            database,
                            username,
                            password,
                            tbLicenseServer.Text))
                        {
                            gridView2.SetRowCellValue(e.RowHandle, gridView2.Columns[ColumnStatus], StatusOk);
                        }
                        else
                        {
                            gridView2.SetRowCellValue(e.RowHandle, gridView2.Columns[ColumnStatus], StatusNotConnected);
                        }
                        splashScreenManager1.CloseWaitForm();
                    }
                    catch (Exception ex)
                    {
                        splashScreenManager1.CloseWaitForm();
                        gridView2.SetRowCellValue(e.RowHandle, gridView2.Columns[ColumnStatus], StatusNotConnected);
                        string message = "Could not connect to the company: " + company + " | Error from SAP: " + ex.Message;

                        // Adds port hints when DI-API reports this initialisation failure, which
                        // the tooltip text links to a wrong license server or port.
                        if (message.Contains("Unable to initialize OBServerDLL.dll"))
                        {
                            message += ". Please make sure that the license server and port is correct. Note: HANA Database server port is normally:  30015. HANA license server port is normally: 40000";
                        }

                        Log.WriteDefaultLogEntry(message);
                        MessageBox.Show(message);
                    }
                }
                else
                {
                    gridView2.SetRowCellValue(e.RowHandle, gridView2.Columns[ColumnStatus], StatusNotConnected);
                }
            }
        }

        /// <summary>
        /// Only rows whose Status is exactly OK are saved. If none are, the user must confirm, with
        /// No as the default button, and answering No cancels Finish so the wizard stays open.
        /// </summary>
        private void WizardControl1FinishClick(object sender, System.ComponentModel.CancelEventArgs e)
        {
            splashScreenManager1.ShowWaitForm();
            var sapDatabasesToSave = new List<SapDatabaseModel>();
            var sapDatabases = gridView2.DataSource as List<Model.SapDatabase>;
            if (sapDatabases != null)
            {
                foreach (var sapDatabase in sapDatabases)
                {
                    if (sapDatabase.Status == StatusOk)
                    {
                        sapDatabasesToSave.Add(new SapDatabaseModel(sapDatabase.Database, sapDatabase.Company, sapDatabase.Username, sapDatabase.Password));
                    }
                }
            }

            if (
                sapDatabasesToSave.Count == 0 &&
                MessageBox.Show(
                    "No databases information have been defined to be included in CRM for Outlook. Normally you need at least one. Continue anyway?",
                    "No databases configured",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.No
                )
            {
                splashScreenManager1.CloseWaitForm();
                e.Cancel = true;
                return;
            }

            string subscriptionName = null;
            string subscriptionServer = null;
            string subscriptionProduct = null;

            // Name, server and product come from the stored subscription when editing, and from
            // the imported file when creating a new one.
            if (SubscriptionController.DoesSubscriptionApiKeyExist(_apiKey))
            {
                var oldSubscription = SubscriptionController.GetSubscriptionFromApiKey(_apiKey);
                subscriptionName = oldSubscription.Name;
                subscriptionServer = oldSubscription.Server;
                subscriptionProduct = oldSubscription.Product;
            }
            else
            {
                subscriptionName = _subscriptionImportFile.Name;
                subscriptionServer = _subscriptionImportFile.ServerUrl;
                subscriptionProduct = _subscriptionImportFile.Product;
            }

            FactoryType factoryType = GetFactoryType();

            var subscription = new Subscription(
                _apiKey,
                tbLoginUsername.Text,
                subscriptionName,
                subscriptionProduct,
                subscriptionServer,
                tbServer.Text,
                tbUsername.Text, tbPassword.Text,
                tbLicenseServer.Text,
                GetBoDataServerType(),
                CheckUseProxy.Checked,
                tbProxyAddress.Text,
                Convert.ToInt32(tbProxyPort.Value),
                RbIntegratedSecurity.Checked,
                factoryType,
                sapDatabasesToSave);

            // The local save happens before the remote update, so a failure in the remote update
            // below still leaves the new settings saved on this machine.
            SubscriptionController.AddOrUpdateSubscriptionAndSave(_apiKey, subscription);

            try
            {
                // Sends only database and company names to the remote API, authenticated with the
                // portal login entered on Page2.
                var updateDatabases = new List<ApiDatabaseViewModel>();
                foreach (var sapDatabaseToSave in sapDatabasesToSave)
                {
                    updateDatabases.Add(new ApiDatabaseViewModel(sapDatabaseToSave.Database, sapDatabaseToSave.Company));
                }

                string error;
                ApiDatabaseController.UpdateDatabases(
                    new ApiUpdateDatabaseViewModel(tbLoginUsername.Text, tbLoginPassword.Text,
                                                   _apiKey, updateDatabases), out error);
            }
            catch (Exception ex)
            {
                Log.WriteDefaultLogEntry("Could not update cloud databases: " + ex);
                MessageBox.Show("Could not update cloud databases: " + ex.Message);
            }

            splashScreenManager1.CloseWaitForm();
            MessageBox.Show("Subscription updated");

            DialogResult dialogResult = MessageBox.Show("Do you want to restart the service now?", "Service restart", MessageBoxButtons.YesNo);
            if (dialogResult == DialogResult.Yes)
            {
                // Sent only when the user agrees; the wizard closes either way.
                PipeController.ReloadServerSettings();
            }

            Close();
        }

        /// <summary>
        /// Builds a proxy from the address and port fields and reports whether a test request
        /// through it worked.
        /// </summary>
        private void BtnTestProxyClick(object sender, EventArgs e)
        {
            var proxy = Proxy.GetWebProxy(tbProxyAddress.Text, Convert.ToInt32(tbProxyPort.Value));
            if (Proxy.TestProxy((IWebProxy)proxy))
            {
                MessageBox.Show("Proxy OK");
            }
            else
            {
                MessageBox.Show("Proxy error, could not get find google using the supplied information");
            }
        }

        /// <summary>
        /// Only fills the path box; the file is read and checked when the user moves to the next
        /// page.
        /// </summary>
        private void BtnSelectSubscriptionClick(object sender, EventArgs e)
        {
            var openFileDialog = new OpenFileDialog {Filter = "(*.sub)|*.sub"};
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                tbSubscriptionFile.Text = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// Forces a new fetch, which replaces the grid data and any credentials typed into it.
        /// </summary>
        private void BtnReloadDatabasesClick(object sender, EventArgs e)
        {
            _didLoadDatabases = false;
            GetSapDatabases();
        }

        /// <summary>
        /// Shows the HANA port note only while the selected type maps to HANA.
        /// </summary>
        private void comboServerType_SelectedIndexChanged(object sender, EventArgs e)
        {
            LabelNoteHana.Visible = GetFactoryType() == FactoryType.Hana;
        }

        private void wizardPage3_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Opens the portal address in the system's default handler.
        /// </summary>
        private void linkLabelPortal_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start("https://portal.vendor.example");
        }

        private void linkLabelforgotPortalPassword_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start("https://portal.vendor.example/Account/ForgotPassword");
        }

        /// <summary>
        /// Shows the same text as the tooltip, so clicking the help button gives the full help
        /// without hovering.
        /// </summary>
        private void buttonHelpServer_Click(object sender, EventArgs e)
        {
            MessageBox.Show(toolTipHelp.GetToolTip(buttonHelpServer));
        }

        private void buttonHelpLicenseServer_Click(object sender, EventArgs e)
        {
            MessageBox.Show(toolTipHelp.GetToolTip(buttonHelpLicenseServer));
        }

        private void CheckForceCredentials_CheckedChanged(object sender, EventArgs e)
        {

        }
    }
}
