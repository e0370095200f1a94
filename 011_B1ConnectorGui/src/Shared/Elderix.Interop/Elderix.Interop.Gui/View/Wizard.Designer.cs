namespace ServerComponent.Wizard.View
{
    partial class Wizard
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Wizard));
            this.wizardControl1 = new DevExpress.XtraWizard.WizardControl();
            this.welcomeWizardPage1 = new DevExpress.XtraWizard.WelcomeWizardPage();
            this.linkLabelPortal = new System.Windows.Forms.LinkLabel();
            this.label11 = new System.Windows.Forms.Label();
            this.BtnSelectSubscription = new System.Windows.Forms.Button();
            this.tbSubscriptionFile = new System.Windows.Forms.TextBox();
            this.label24 = new System.Windows.Forms.Label();
            this.WizardPageDatabaseInformation = new DevExpress.XtraWizard.CompletionWizardPage();
            this.button1 = new System.Windows.Forms.Button();
            this.labelNewMetadataWarning = new DevExpress.XtraEditors.LabelControl();
            this.BtnReloadDatabases = new System.Windows.Forms.Button();
            this.labelPLeaseSelectCompanies = new System.Windows.Forms.Label();
            this.gridControlCompanies = new DevExpress.XtraGrid.GridControl();
            this.sapDatabaseBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.gridView2 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn3 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn4 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.gridColumn5 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.wizardPage3 = new DevExpress.XtraWizard.WizardPage();
            this.buttonHelpServer = new System.Windows.Forms.Button();
            this.LabelNoteHana = new System.Windows.Forms.Label();
            this.labelWarning2 = new System.Windows.Forms.Label();
            this.labelWarning1 = new System.Windows.Forms.Label();
            this.tbProxyPort = new System.Windows.Forms.NumericUpDown();
            this.label23 = new System.Windows.Forms.Label();
            this.CheckUseProxy = new System.Windows.Forms.CheckBox();
            this.BtnTestProxy = new System.Windows.Forms.Button();
            this.label21 = new System.Windows.Forms.Label();
            this.tbProxyAddress = new System.Windows.Forms.TextBox();
            this.label22 = new System.Windows.Forms.Label();
            this.BtnTestConnection = new System.Windows.Forms.Button();
            this.RbPasswordConnection = new System.Windows.Forms.RadioButton();
            this.RbIntegratedSecurity = new System.Windows.Forms.RadioButton();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.comboServerType = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tbServer = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.tbUsername = new System.Windows.Forms.TextBox();
            this.labelPassword = new System.Windows.Forms.Label();
            this.labelUsername = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.wizardPage1 = new DevExpress.XtraWizard.WizardPage();
            this.linkLabelforgotPortalPassword = new System.Windows.Forms.LinkLabel();
            this.label15 = new System.Windows.Forms.Label();
            this.tbLoginPassword = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.tbLoginUsername = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.splashScreenManager1 = new DevExpress.XtraSplashScreen.SplashScreenManager(this, typeof(PleaseWait), true, true);
            this.toolTipHelp = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.wizardControl1)).BeginInit();
            this.wizardControl1.SuspendLayout();
            this.welcomeWizardPage1.SuspendLayout();
            this.WizardPageDatabaseInformation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlCompanies)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sapDatabaseBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
            this.wizardPage3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbProxyPort)).BeginInit();
            this.wizardPage1.SuspendLayout();
            this.SuspendLayout();
            // 
            // wizardControl1
            // 
            this.wizardControl1.Controls.Add(this.welcomeWizardPage1);
            this.wizardControl1.Controls.Add(this.WizardPageDatabaseInformation);
            this.wizardControl1.Controls.Add(this.wizardPage3);
            this.wizardControl1.Controls.Add(this.wizardPage1);
            this.wizardControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardControl1.Location = new System.Drawing.Point(0, 0);
            this.wizardControl1.Name = "wizardControl1";
            this.wizardControl1.Pages.AddRange(new DevExpress.XtraWizard.BaseWizardPage[] {
            this.welcomeWizardPage1,
            this.wizardPage1,
            this.wizardPage3,
            this.WizardPageDatabaseInformation});
            this.wizardControl1.Size = new System.Drawing.Size(838, 493);
            this.wizardControl1.Text = "Back";
            this.wizardControl1.WizardStyle = DevExpress.XtraWizard.WizardStyle.WizardAero;
            this.wizardControl1.SelectedPageChanged += new DevExpress.XtraWizard.WizardPageChangedEventHandler(this.wizardControl1_SelectedPageChanged);
            this.wizardControl1.SelectedPageChanging += new DevExpress.XtraWizard.WizardPageChangingEventHandler(this.WizardControl1SelectedPageChanging);
            this.wizardControl1.CancelClick += new System.ComponentModel.CancelEventHandler(this.WizardControl1CancelClick);
            this.wizardControl1.FinishClick += new System.ComponentModel.CancelEventHandler(this.WizardControl1FinishClick);
            // 
            // welcomeWizardPage1
            // 
            this.welcomeWizardPage1.Controls.Add(this.linkLabelPortal);
            this.welcomeWizardPage1.Controls.Add(this.label11);
            this.welcomeWizardPage1.Controls.Add(this.BtnSelectSubscription);
            this.welcomeWizardPage1.Controls.Add(this.tbSubscriptionFile);
            this.welcomeWizardPage1.Controls.Add(this.label24);
            this.welcomeWizardPage1.Name = "welcomeWizardPage1";
            this.welcomeWizardPage1.Size = new System.Drawing.Size(778, 326);
            this.welcomeWizardPage1.Tag = "Page1";
            this.welcomeWizardPage1.Text = "Import subscription";
            // 
            // linkLabelPortal
            // 
            this.linkLabelPortal.AutoSize = true;
            this.linkLabelPortal.Location = new System.Drawing.Point(218, 74);
            this.linkLabelPortal.Name = "linkLabelPortal";
            this.linkLabelPortal.Size = new System.Drawing.Size(141, 13);
            this.linkLabelPortal.TabIndex = 4;
            this.linkLabelPortal.TabStop = true;
            this.linkLabelPortal.Text = "https://portal.supplier.example";
            this.linkLabelPortal.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelPortal_LinkClicked);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(10, 32);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(295, 13);
            this.label11.TabIndex = 3;
            this.label11.Text = "The subscription can be downloaded from the Elderix portal.";
            // 
            // BtnSelectSubscription
            // 
            this.BtnSelectSubscription.Location = new System.Drawing.Point(365, 48);
            this.BtnSelectSubscription.Name = "BtnSelectSubscription";
            this.BtnSelectSubscription.Size = new System.Drawing.Size(75, 23);
            this.BtnSelectSubscription.TabIndex = 2;
            this.BtnSelectSubscription.Text = "Browse";
            this.BtnSelectSubscription.UseVisualStyleBackColor = true;
            this.BtnSelectSubscription.Click += new System.EventHandler(this.BtnSelectSubscriptionClick);
            // 
            // tbSubscriptionFile
            // 
            this.tbSubscriptionFile.Location = new System.Drawing.Point(13, 50);
            this.tbSubscriptionFile.Name = "tbSubscriptionFile";
            this.tbSubscriptionFile.Size = new System.Drawing.Size(346, 21);
            this.tbSubscriptionFile.TabIndex = 1;
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Location = new System.Drawing.Point(10, 12);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(235, 13);
            this.label24.TabIndex = 0;
            this.label24.Text = "To get started please import your subscription. ";
            // 
            // WizardPageDatabaseInformation
            // 
            this.WizardPageDatabaseInformation.Controls.Add(this.button1);
            this.WizardPageDatabaseInformation.Controls.Add(this.labelNewMetadataWarning);
            this.WizardPageDatabaseInformation.Controls.Add(this.BtnReloadDatabases);
            this.WizardPageDatabaseInformation.Controls.Add(this.labelPLeaseSelectCompanies);
            this.WizardPageDatabaseInformation.Controls.Add(this.gridControlCompanies);
            this.WizardPageDatabaseInformation.Name = "WizardPageDatabaseInformation";
            this.WizardPageDatabaseInformation.Size = new System.Drawing.Size(778, 326);
            this.WizardPageDatabaseInformation.Tag = "Page4";
            this.WizardPageDatabaseInformation.Text = "Database information";
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button1.Location = new System.Drawing.Point(84, 300);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(179, 23);
            this.button1.TabIndex = 11;
            this.button1.Text = "Setup attachments";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // labelNewMetadataWarning
            // 
            this.labelNewMetadataWarning.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.labelNewMetadataWarning.Appearance.ForeColor = System.Drawing.Color.Maroon;
            this.labelNewMetadataWarning.Appearance.Options.UseForeColor = true;
            this.labelNewMetadataWarning.Location = new System.Drawing.Point(369, 306);
            this.labelNewMetadataWarning.Name = "labelNewMetadataWarning";
            this.labelNewMetadataWarning.Size = new System.Drawing.Size(387, 13);
            this.labelNewMetadataWarning.TabIndex = 10;
            this.labelNewMetadataWarning.Text = "Please note: The server component will create new metadata for new databases";
            // 
            // BtnReloadDatabases
            // 
            this.BtnReloadDatabases.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.BtnReloadDatabases.Location = new System.Drawing.Point(3, 300);
            this.BtnReloadDatabases.Name = "BtnReloadDatabases";
            this.BtnReloadDatabases.Size = new System.Drawing.Size(75, 23);
            this.BtnReloadDatabases.TabIndex = 9;
            this.BtnReloadDatabases.Text = "Reload";
            this.BtnReloadDatabases.UseVisualStyleBackColor = true;
            this.BtnReloadDatabases.Click += new System.EventHandler(this.BtnReloadDatabasesClick);
            // 
            // labelPLeaseSelectCompanies
            // 
            this.labelPLeaseSelectCompanies.AutoSize = true;
            this.labelPLeaseSelectCompanies.Location = new System.Drawing.Point(5, 4);
            this.labelPLeaseSelectCompanies.Name = "labelPLeaseSelectCompanies";
            this.labelPLeaseSelectCompanies.Size = new System.Drawing.Size(264, 13);
            this.labelPLeaseSelectCompanies.TabIndex = 3;
            this.labelPLeaseSelectCompanies.Text = "Please select the companies that you want to enable.";
            // 
            // gridControlCompanies
            // 
            this.gridControlCompanies.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gridControlCompanies.DataSource = this.sapDatabaseBindingSource;
            this.gridControlCompanies.Location = new System.Drawing.Point(2, 30);
            this.gridControlCompanies.MainView = this.gridView2;
            this.gridControlCompanies.Name = "gridControlCompanies";
            this.gridControlCompanies.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemTextEdit1});
            this.gridControlCompanies.Size = new System.Drawing.Size(776, 265);
            this.gridControlCompanies.TabIndex = 2;
            this.gridControlCompanies.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView2});
            // 
            // sapDatabaseBindingSource
            // 
            this.sapDatabaseBindingSource.DataSource = typeof(ServerComponent.Shared.Model.SapDatabase);
            // 
            // gridView2
            // 
            this.gridView2.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumn1,
            this.gridColumn2,
            this.gridColumn3,
            this.gridColumn4,
            this.gridColumn5});
            this.gridView2.DetailHeight = 284;
            this.gridView2.GridControl = this.gridControlCompanies;
            this.gridView2.Name = "gridView2";
            this.gridView2.OptionsCustomization.AllowGroup = false;
            this.gridView2.OptionsView.ShowGroupPanel = false;
            this.gridView2.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.GridView1CellValueChanged);
            // 
            // gridColumn1
            // 
            this.gridColumn1.FieldName = "Database";
            this.gridColumn1.MinWidth = 17;
            this.gridColumn1.Name = "gridColumn1";
            this.gridColumn1.OptionsColumn.ReadOnly = true;
            this.gridColumn1.Visible = true;
            this.gridColumn1.VisibleIndex = 0;
            this.gridColumn1.Width = 64;
            // 
            // gridColumn2
            // 
            this.gridColumn2.FieldName = "Company";
            this.gridColumn2.MinWidth = 17;
            this.gridColumn2.Name = "gridColumn2";
            this.gridColumn2.OptionsColumn.ReadOnly = true;
            this.gridColumn2.Visible = true;
            this.gridColumn2.VisibleIndex = 1;
            this.gridColumn2.Width = 64;
            // 
            // gridColumn3
            // 
            this.gridColumn3.FieldName = "Username";
            this.gridColumn3.MinWidth = 17;
            this.gridColumn3.Name = "gridColumn3";
            this.gridColumn3.Visible = true;
            this.gridColumn3.VisibleIndex = 2;
            this.gridColumn3.Width = 64;
            // 
            // gridColumn4
            // 
            this.gridColumn4.ColumnEdit = this.repositoryItemTextEdit1;
            this.gridColumn4.FieldName = "Password";
            this.gridColumn4.MinWidth = 17;
            this.gridColumn4.Name = "gridColumn4";
            this.gridColumn4.Visible = true;
            this.gridColumn4.VisibleIndex = 3;
            this.gridColumn4.Width = 64;
            // 
            // repositoryItemTextEdit1
            // 
            this.repositoryItemTextEdit1.AutoHeight = false;
            this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
            this.repositoryItemTextEdit1.PasswordChar = '*';
            // 
            // gridColumn5
            // 
            this.gridColumn5.FieldName = "Status";
            this.gridColumn5.MinWidth = 17;
            this.gridColumn5.Name = "gridColumn5";
            this.gridColumn5.OptionsColumn.AllowEdit = false;
            this.gridColumn5.OptionsColumn.AllowFocus = false;
            this.gridColumn5.OptionsColumn.ReadOnly = true;
            this.gridColumn5.Visible = true;
            this.gridColumn5.VisibleIndex = 4;
            this.gridColumn5.Width = 64;
            // 
            // wizardPage3
            // 
            this.wizardPage3.Controls.Add(this.buttonHelpServer);
            this.wizardPage3.Controls.Add(this.LabelNoteHana);
            this.wizardPage3.Controls.Add(this.labelWarning2);
            this.wizardPage3.Controls.Add(this.labelWarning1);
            this.wizardPage3.Controls.Add(this.tbProxyPort);
            this.wizardPage3.Controls.Add(this.label23);
            this.wizardPage3.Controls.Add(this.CheckUseProxy);
            this.wizardPage3.Controls.Add(this.BtnTestProxy);
            this.wizardPage3.Controls.Add(this.label21);
            this.wizardPage3.Controls.Add(this.tbProxyAddress);
            this.wizardPage3.Controls.Add(this.label22);
            this.wizardPage3.Controls.Add(this.BtnTestConnection);
            this.wizardPage3.Controls.Add(this.RbPasswordConnection);
            this.wizardPage3.Controls.Add(this.RbIntegratedSecurity);
            this.wizardPage3.Controls.Add(this.label5);
            this.wizardPage3.Controls.Add(this.label4);
            this.wizardPage3.Controls.Add(this.comboServerType);
            this.wizardPage3.Controls.Add(this.label3);
            this.wizardPage3.Controls.Add(this.tbServer);
            this.wizardPage3.Controls.Add(this.label6);
            this.wizardPage3.Controls.Add(this.tbPassword);
            this.wizardPage3.Controls.Add(this.tbUsername);
            this.wizardPage3.Controls.Add(this.labelPassword);
            this.wizardPage3.Controls.Add(this.labelUsername);
            this.wizardPage3.Controls.Add(this.label1);
            this.wizardPage3.Name = "wizardPage3";
            this.wizardPage3.Size = new System.Drawing.Size(778, 326);
            this.wizardPage3.Tag = "Page3";
            this.wizardPage3.Text = "Setup";
            // 
            // buttonHelpServer
            // 
            this.buttonHelpServer.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonHelpServer.Location = new System.Drawing.Point(302, 39);
            this.buttonHelpServer.Name = "buttonHelpServer";
            this.buttonHelpServer.Size = new System.Drawing.Size(21, 21);
            this.buttonHelpServer.TabIndex = 87;
            this.buttonHelpServer.Text = "?";
            this.toolTipHelp.SetToolTip(this.buttonHelpServer, resources.GetString("buttonHelpServer.ToolTip"));
            this.buttonHelpServer.UseVisualStyleBackColor = true;
            this.buttonHelpServer.Click += new System.EventHandler(this.buttonHelpServer_Click);
            // 
            // LabelNoteHana
            // 
            this.LabelNoteHana.AutoSize = true;
            this.LabelNoteHana.ForeColor = System.Drawing.Color.FromArgb(192, 0, 0);
            this.LabelNoteHana.Location = new System.Drawing.Point(21, 276);
            this.LabelNoteHana.Name = "LabelNoteHana";
            this.LabelNoteHana.Size = new System.Drawing.Size(481, 13);
            this.LabelNoteHana.TabIndex = 82;
            this.LabelNoteHana.Text = "Note: HANA Database server port is normally:  30015. HANA license server port is" +
                " normally: 40000";
            this.LabelNoteHana.Visible = false;
            // 
            // labelWarning2
            // 
            this.labelWarning2.AutoSize = true;
            this.labelWarning2.ForeColor = System.Drawing.Color.FromArgb(192, 0, 0);
            this.labelWarning2.Location = new System.Drawing.Point(40, 230);
            this.labelWarning2.Name = "labelWarning2";
            this.labelWarning2.Size = new System.Drawing.Size(340, 13);
            this.labelWarning2.TabIndex = 80;
            this.labelWarning2.Text = "to set the service to run as a user that have access to the databases";
            this.labelWarning2.Visible = false;
            // 
            // labelWarning1
            // 
            this.labelWarning1.AutoSize = true;
            this.labelWarning1.ForeColor = System.Drawing.Color.FromArgb(192, 0, 0);
            this.labelWarning1.Location = new System.Drawing.Point(40, 216);
            this.labelWarning1.Name = "labelWarning1";
            this.labelWarning1.Size = new System.Drawing.Size(339, 13);
            this.labelWarning1.TabIndex = 79;
            this.labelWarning1.Text = "Warning: If using Windows Authentication please note that you need";
            this.labelWarning1.Visible = false;
            // 
            // tbProxyPort
            // 
            this.tbProxyPort.Location = new System.Drawing.Point(518, 166);
            this.tbProxyPort.Name = "tbProxyPort";
            this.tbProxyPort.Size = new System.Drawing.Size(207, 21);
            this.tbProxyPort.TabIndex = 9;
            this.tbProxyPort.Visible = false;
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(396, 98);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(241, 13);
            this.label23.TabIndex = 78;
            this.label23.Text = "4. Proxy information (TODO: Ask for credentials)";
            this.label23.Visible = false;
            // 
            // CheckUseProxy
            // 
            this.CheckUseProxy.AutoSize = true;
            this.CheckUseProxy.Location = new System.Drawing.Point(409, 113);
            this.CheckUseProxy.Name = "CheckUseProxy";
            this.CheckUseProxy.Size = new System.Drawing.Size(75, 17);
            this.CheckUseProxy.TabIndex = 73;
            this.CheckUseProxy.Text = "Use proxy";
            this.CheckUseProxy.UseVisualStyleBackColor = true;
            this.CheckUseProxy.Visible = false;
            // 
            // BtnTestProxy
            // 
            this.BtnTestProxy.Location = new System.Drawing.Point(409, 193);
            this.BtnTestProxy.Name = "BtnTestProxy";
            this.BtnTestProxy.Size = new System.Drawing.Size(101, 23);
            this.BtnTestProxy.TabIndex = 10;
            this.BtnTestProxy.Text = "&Test proxy";
            this.BtnTestProxy.UseVisualStyleBackColor = true;
            this.BtnTestProxy.Visible = false;
            this.BtnTestProxy.Click += new System.EventHandler(this.BtnTestProxyClick);
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(407, 166);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(31, 13);
            this.label21.TabIndex = 76;
            this.label21.Text = "Port:";
            this.label21.Visible = false;
            // 
            // tbProxyAddress
            // 
            this.tbProxyAddress.Location = new System.Drawing.Point(518, 139);
            this.tbProxyAddress.Name = "tbProxyAddress";
            this.tbProxyAddress.Size = new System.Drawing.Size(207, 21);
            this.tbProxyAddress.TabIndex = 8;
            this.tbProxyAddress.Visible = false;
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(407, 139);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(46, 13);
            this.label22.TabIndex = 74;
            this.label22.Text = "Address";
            this.label22.Visible = false;
            // 
            // BtnTestConnection
            // 
            this.BtnTestConnection.Location = new System.Drawing.Point(24, 246);
            this.BtnTestConnection.Name = "BtnTestConnection";
            this.BtnTestConnection.Size = new System.Drawing.Size(110, 23);
            this.BtnTestConnection.TabIndex = 7;
            this.BtnTestConnection.Text = "Test connection";
            this.BtnTestConnection.UseVisualStyleBackColor = true;
            this.BtnTestConnection.Click += new System.EventHandler(this.BtnTestConnectionClick);
            // 
            // RbPasswordConnection
            // 
            this.RbPasswordConnection.AutoSize = true;
            this.RbPasswordConnection.Location = new System.Drawing.Point(24, 118);
            this.RbPasswordConnection.Name = "RbPasswordConnection";
            this.RbPasswordConnection.Size = new System.Drawing.Size(232, 17);
            this.RbPasswordConnection.TabIndex = 4;
            this.RbPasswordConnection.TabStop = true;
            this.RbPasswordConnection.Text = "Use &the following User Name and Password";
            this.RbPasswordConnection.UseVisualStyleBackColor = true;
            this.RbPasswordConnection.CheckedChanged += new System.EventHandler(this.RbPasswordConnectionCheckedChanged);
            // 
            // RbIntegratedSecurity
            // 
            this.RbIntegratedSecurity.AutoSize = true;
            this.RbIntegratedSecurity.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(31)))), ((int)(((byte)(53)))));
            this.RbIntegratedSecurity.Location = new System.Drawing.Point(24, 199);
            this.RbIntegratedSecurity.Name = "RbIntegratedSecurity";
            this.RbIntegratedSecurity.Size = new System.Drawing.Size(162, 17);
            this.RbIntegratedSecurity.TabIndex = 3;
            this.RbIntegratedSecurity.TabStop = true;
            this.RbIntegratedSecurity.Text = "Use &Windows Authentication";
            this.RbIntegratedSecurity.UseVisualStyleBackColor = true;
            this.RbIntegratedSecurity.CheckedChanged += new System.EventHandler(this.RbIntegratedSecurityCheckedChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(8, 98);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(107, 13);
            this.label5.TabIndex = 71;
            this.label5.Text = "2. Log on credentials";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(8, 24);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(113, 13);
            this.label4.TabIndex = 70;
            this.label4.Text = "1. Server information:";
            // 
            // comboServerType
            // 
            this.comboServerType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboServerType.FormattingEnabled = true;
            this.comboServerType.Items.AddRange(new object[] {
            "MSSQL 2005",
            "MSSQL 2008",
            "MSSQL 2012",
            "MSSQL 2014",
            "MSSQL 2016",
            "MSSQL 2017",
            "HANADB"});
            this.comboServerType.Location = new System.Drawing.Point(149, 66);
            this.comboServerType.Name = "comboServerType";
            this.comboServerType.Size = new System.Drawing.Size(152, 21);
            this.comboServerType.TabIndex = 2;
            this.comboServerType.SelectedIndexChanged += new System.EventHandler(this.comboServerType_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(21, 69);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(82, 13);
            this.label3.TabIndex = 65;
            this.label3.Text = "Database type:";
            // 
            // tbServer
            // 
            this.tbServer.Location = new System.Drawing.Point(149, 39);
            this.tbServer.Name = "tbServer";
            this.tbServer.Size = new System.Drawing.Size(152, 21);
            this.tbServer.TabIndex = 0;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(21, 43);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(91, 13);
            this.label6.TabIndex = 59;
            this.label6.Text = "Database server:";
            // 
            // tbPassword
            // 
            this.tbPassword.Location = new System.Drawing.Point(149, 167);
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.PasswordChar = '*';
            this.tbPassword.Size = new System.Drawing.Size(152, 21);
            this.tbPassword.TabIndex = 6;
            this.tbPassword.UseSystemPasswordChar = true;
            // 
            // tbUsername
            // 
            this.tbUsername.Location = new System.Drawing.Point(149, 140);
            this.tbUsername.Name = "tbUsername";
            this.tbUsername.Size = new System.Drawing.Size(152, 21);
            this.tbUsername.TabIndex = 5;
            this.tbUsername.Text = "sa";
            // 
            // labelPassword
            // 
            this.labelPassword.AutoSize = true;
            this.labelPassword.Location = new System.Drawing.Point(21, 170);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Size = new System.Drawing.Size(106, 13);
            this.labelPassword.TabIndex = 69;
            this.labelPassword.Text = "Database password:";
            // 
            // labelUsername
            // 
            this.labelUsername.AutoSize = true;
            this.labelUsername.Location = new System.Drawing.Point(21, 144);
            this.labelUsername.Name = "labelUsername";
            this.labelUsername.Size = new System.Drawing.Size(112, 13);
            this.labelUsername.TabIndex = 68;
            this.labelUsername.Text = "Database User Name:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(5, 7);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(254, 13);
            this.label1.TabIndex = 57;
            this.label1.Text = "Please specify the database connection information";
            // 
            // wizardPage1
            // 
            this.wizardPage1.Controls.Add(this.linkLabelforgotPortalPassword);
            this.wizardPage1.Controls.Add(this.label15);
            this.wizardPage1.Controls.Add(this.tbLoginPassword);
            this.wizardPage1.Controls.Add(this.label9);
            this.wizardPage1.Controls.Add(this.tbLoginUsername);
            this.wizardPage1.Controls.Add(this.label10);
            this.wizardPage1.Controls.Add(this.label7);
            this.wizardPage1.DescriptionText = "";
            this.wizardPage1.Name = "wizardPage1";
            this.wizardPage1.Size = new System.Drawing.Size(778, 326);
            this.wizardPage1.Tag = "Page2";
            this.wizardPage1.Text = "Please enter you Elderix portal credentials";
            // 
            // linkLabelforgotPortalPassword
            // 
            this.linkLabelforgotPortalPassword.AutoSize = true;
            this.linkLabelforgotPortalPassword.Location = new System.Drawing.Point(243, 79);
            this.linkLabelforgotPortalPassword.Name = "linkLabelforgotPortalPassword";
            this.linkLabelforgotPortalPassword.Size = new System.Drawing.Size(110, 13);
            this.linkLabelforgotPortalPassword.TabIndex = 68;
            this.linkLabelforgotPortalPassword.TabStop = true;
            this.linkLabelforgotPortalPassword.Text = "I forgot my password";
            this.linkLabelforgotPortalPassword.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelforgotPortalPassword_LinkClicked);
            // 
            // label15
            // 
            this.label15.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.label15.AutoSize = true;
            this.label15.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.label15.Location = new System.Drawing.Point(45, 304);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(679, 13);
            this.label15.TabIndex = 67;
            this.label15.Text = "If you do not have a login then please have the person that gave you the subscrip" +
                "tion file log in or have him/her create you as a portal user";
            // 
            // tbLoginPassword
            // 
            this.tbLoginPassword.Location = new System.Drawing.Point(146, 55);
            this.tbLoginPassword.Name = "tbLoginPassword";
            this.tbLoginPassword.PasswordChar = '*';
            this.tbLoginPassword.Size = new System.Drawing.Size(207, 21);
            this.tbLoginPassword.TabIndex = 64;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(18, 58);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(53, 13);
            this.label9.TabIndex = 66;
            this.label9.Text = "Password";
            // 
            // tbLoginUsername
            // 
            this.tbLoginUsername.Location = new System.Drawing.Point(146, 29);
            this.tbLoginUsername.Name = "tbLoginUsername";
            this.tbLoginUsername.Size = new System.Drawing.Size(207, 21);
            this.tbLoginUsername.TabIndex = 63;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(18, 32);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(55, 13);
            this.label10.TabIndex = 65;
            this.label10.Text = "Username";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(9, 10);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(475, 13);
            this.label7.TabIndex = 1;
            this.label7.Text = "Please login with you Elderix portal login credentials you used when downloading th" +
                "e subscription.";
            // 
            // Wizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(838, 493);
            this.Controls.Add(this.wizardControl1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Wizard";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Setup";
            this.Load += new System.EventHandler(this.WizardLoad);
            ((System.ComponentModel.ISupportInitialize)(this.wizardControl1)).EndInit();
            this.wizardControl1.ResumeLayout(false);
            this.welcomeWizardPage1.ResumeLayout(false);
            this.welcomeWizardPage1.PerformLayout();
            this.WizardPageDatabaseInformation.ResumeLayout(false);
            this.WizardPageDatabaseInformation.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlCompanies)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sapDatabaseBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
            this.wizardPage3.ResumeLayout(false);
            this.wizardPage3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbProxyPort)).EndInit();
            this.wizardPage1.ResumeLayout(false);
            this.wizardPage1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraWizard.WizardControl wizardControl1;
        private DevExpress.XtraWizard.WelcomeWizardPage welcomeWizardPage1;
        private DevExpress.XtraWizard.CompletionWizardPage WizardPageDatabaseInformation;
        private System.Windows.Forms.BindingSource sapDatabaseBindingSource;
        private DevExpress.XtraWizard.WizardPage wizardPage3;
        private System.Windows.Forms.NumericUpDown tbProxyPort;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.CheckBox CheckUseProxy;
        private System.Windows.Forms.Button BtnTestProxy;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.TextBox tbProxyAddress;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Button BtnTestConnection;
        private System.Windows.Forms.RadioButton RbPasswordConnection;
        private System.Windows.Forms.RadioButton RbIntegratedSecurity;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox comboServerType;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tbServer;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox tbPassword;
        private System.Windows.Forms.TextBox tbUsername;
        private System.Windows.Forms.Label labelPassword;
        private System.Windows.Forms.Label labelUsername;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button BtnSelectSubscription;
        private System.Windows.Forms.TextBox tbSubscriptionFile;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.Label labelPLeaseSelectCompanies;
        private DevExpress.XtraGrid.GridControl gridControlCompanies;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView2;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn2;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn3;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn4;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn5;
        private System.Windows.Forms.Button BtnReloadDatabases;
        private DevExpress.XtraWizard.WizardPage wizardPage1;
        private System.Windows.Forms.TextBox tbLoginPassword;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox tbLoginUsername;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label11;
        private DevExpress.XtraEditors.LabelControl labelNewMetadataWarning;
        private System.Windows.Forms.Label labelWarning2;
        private System.Windows.Forms.Label labelWarning1;
        private System.Windows.Forms.Label LabelNoteHana;
        private DevExpress.XtraSplashScreen.SplashScreenManager splashScreenManager1;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.LinkLabel linkLabelPortal;
        private System.Windows.Forms.LinkLabel linkLabelforgotPortalPassword;
        private System.Windows.Forms.Button buttonHelpServer;
        private System.Windows.Forms.ToolTip toolTipHelp;
        private System.Windows.Forms.Button button1;
    }
}
