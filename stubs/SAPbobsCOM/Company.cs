// Stand-in for SAP's DI API (SAPbobsCOM), in memory: the company connection. There is no SAP server:
// Connect succeeds when the server, the company database, the user name and the password are set, the
// company database is on the server's company list (SBOCOMMON) and the user is one of the company's users
// (OUSR). Passwords are not checked (SAP's sign-in is not rebuilt): any password that is set is taken.
// The business objects live in memory per server and company database.
using System;
using System.Runtime.InteropServices;
using Sap.Data.Hana;

namespace SAPbobsCOM
{
    public interface ICompany
    {
        CompanyService GetCompanyService();
    }

    public class Company : ICompany
    {
        // Error codes of the stand-in: the connect codes are those the DI API error helper (013) lists.
        internal const int ServerNotFound = -4001;
        internal const int WrongUserOrPassword = -4008;
        internal const int NotFound = -1;
        internal const int AlreadyExists = -2;
        internal const int InvalidValue = -3;
        internal const int NotConnected = -4;

        private string _lastErrorDescription = string.Empty;
        private CompanyStore _beforeTransaction;

        internal CompanyStore Store;
        internal string NewObjectKey = string.Empty;

        public string Server { get; set; }
        public BoDataServerTypes DbServerType { get; set; }
        public string CompanyDB { get; set; }
        public bool UseTrusted { get; set; }
        public string DbUserName { get; set; }
        public string DbPassword { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public BoSuppLangs language { get; set; }

        // The company database (HANA, through the Sap.Data.Hana stand-in), for what the DI API reads from the company's tables.
        internal Sap.Data.Hana.HanaConnection OpenCompanyDatabase()
        {
            var connection = new Sap.Data.Hana.HanaConnection("Server=" + Server + ";UserID=" + DbUserName + ";Password=" + DbPassword + ";CurrentSchema=" + CompanyDB);
            connection.Open();
            return connection;
        }

        // The first value that a query on the company database gives (null for no row or a null value).
        internal object ReadValue(string sql, params object[] values)
        {
            using (var connection = OpenCompanyDatabase())
            using (var command = new HanaCommand(sql, connection))
            {
                foreach (var value in values)
                {
                    command.Parameters.Add(new HanaParameter(null, value));
                }

                using (var reader = command.ExecuteReader())
                {
                    return reader.Read() && !reader.IsDBNull(0) ? reader.GetValue(0) : null;
                }
            }
        }

        // The highest key of a company table (0 when it holds no row): new objects are keyed past it.
        internal int HighestKey(string table, string keyColumn)
        {
            return Convert.ToInt32(ReadValue("SELECT MAX(\"" + keyColumn + "\") FROM \"" + table + "\""));
        }

        public bool Connected
        {
            get { return Store != null; }
        }

        // The company's name, as its administration table (OADM) holds it.
        public string CompanyName
        {
            get { return Connected ? Convert.ToString(ReadValue("SELECT \"CompnyName\" FROM \"OADM\"")) : string.Empty; }
        }

        // The company's attachments folder, as its general settings (OADP) hold it.
        public string AttachMentPath
        {
            get { return Connected ? Convert.ToString(ReadValue("SELECT \"AttachPath\" FROM \"OADP\"")) : string.Empty; }
        }

        public bool InTransaction
        {
            get { return _beforeTransaction != null; }
        }

        public int Connect()
        {
            if (string.IsNullOrWhiteSpace(Server))
            {
                return SetError(ServerNotFound, "Connection to the server failed: no server name given");
            }

            if (string.IsNullOrWhiteSpace(CompanyDB))
            {
                return SetError(ServerNotFound, "Connection to the company failed: no company database given");
            }

            if (string.IsNullOrEmpty(UserName) || string.IsNullOrEmpty(Password))
            {
                return SetError(WrongUserOrPassword, "Enter a valid user name and password");
            }

            if (Convert.ToInt32(ReadValue("SELECT COUNT(*) FROM \"SBOCOMMON\".\"SRGC\" WHERE \"dbName\" = ?", CompanyDB)) == 0)
            {
                return SetError(ServerNotFound, "Connection to the company failed: the server's company list does not hold '" + CompanyDB + "'");
            }

            if (Convert.ToInt32(ReadValue("SELECT COUNT(*) FROM \"OUSR\" WHERE \"USER_CODE\" = ?", UserName)) == 0)
            {
                return SetError(WrongUserOrPassword, "Enter a valid user name and password");
            }

            Store = CompanyStore.For(Server, CompanyDB);
            return SetError(0, string.Empty);
        }

        public void Disconnect()
        {
            if (InTransaction)
            {
                EndTransaction(BoWfTransOpt.wf_RollBack);
            }

            Store = null;
        }

        public string GetLastErrorDescription()
        {
            return _lastErrorDescription;
        }

        public string GetNewObjectKey()
        {
            return NewObjectKey;
        }

        public AuthenticateUserResultsEnum AuthenticateUser(string userName, string password)
        {
            if (!Connected)
            {
                return AuthenticateUserResultsEnum.aturCompanyNotConnected;
            }

            return userName == UserName && password == Password
                ? AuthenticateUserResultsEnum.aturUsernamePasswordMatch
                : AuthenticateUserResultsEnum.aturWrongpassword;
        }

        public object GetBusinessObject(BoObjectTypes objectType)
        {
            CheckConnected();
            switch (objectType)
            {
                case BoObjectTypes.oBusinessPartners:
                    return new BusinessPartners(this);
                case BoObjectTypes.oServiceCalls:
                    return new ServiceCalls(this);
                case BoObjectTypes.oSalesOpportunities:
                    return new SalesOpportunities(this);
                case BoObjectTypes.oEmployeesInfo:
                    return new EmployeesInfo(this);
                case BoObjectTypes.oAttachments2:
                    return new Attachments2(this);
                case BoObjectTypes.oUserTables:
                    return new UserTablesMD(this);
                case BoObjectTypes.oUserFields:
                    return new UserFieldsMD(this);
                case BoObjectTypes.BoBridge:
                    return new SBObob(this);
            }

            if (Documents.IsDocumentType((int)objectType))
            {
                return new Documents(this, (int)objectType);
            }

            throw Fail(InvalidValue, "Object type " + (int)objectType + " is not held by the stand-in");
        }

        public CompanyService GetCompanyService()
        {
            CheckConnected();
            return new CompanyService(this);
        }

        public void StartTransaction()
        {
            CheckConnected();
            if (InTransaction)
            {
                throw Fail(InvalidValue, "A transaction is already open");
            }

            lock (Store.Lock)
            {
                _beforeTransaction = Store.Copy();
            }
        }

        public void EndTransaction(BoWfTransOpt endType)
        {
            if (!InTransaction)
            {
                throw Fail(InvalidValue, "No transaction is open");
            }

            if (endType == BoWfTransOpt.wf_RollBack)
            {
                lock (Store.Lock)
                {
                    Store.PutBack(_beforeTransaction);
                }
            }

            _beforeTransaction = null;
        }

        internal int SetError(int code, string description)
        {
            _lastErrorDescription = description;
            return code;
        }

        // Remembers the error and gives the exception that a DI API service or method throws.
        internal COMException Fail(int code, string description)
        {
            SetError(code, description);
            return new COMException(description, code);
        }

        private void CheckConnected()
        {
            if (!Connected)
            {
                throw Fail(NotConnected, "You are not connected to a company");
            }
        }
    }

    public class CompanyClass : Company
    {
    }
}
