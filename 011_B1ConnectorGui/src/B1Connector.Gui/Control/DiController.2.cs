/*
 * Wraps the SAP Business One DI API COM objects: it checks whether the Company class is
 * registered, builds Company objects from stored database information, and opens a trial
 * connection. GetCompany only sets properties and never connects. TestConnection calls the full
 * overload, connects, then disconnects and releases the COM object whether or not the attempt
 * succeeded.
 */
using System;
using System.Runtime.InteropServices;
using B1Connector.Shared.Model;
using SAPbobsCOM;

namespace B1Connector.Gui.Control
{
    internal class DiController
    {
        /// <summary>
        /// COM ProgID that IsDiApiInstalled resolves to find the registered Company class.
        /// </summary>
        private const string Company = "SAPbobsCOM.Company";

        /// <summary>
        /// Returns true only when the ProgID resolves to a type and an instance can be created. A
        /// missing registration gives a null type and false, and any creation error is caught and
        /// also yields false.
        /// </summary>
        internal static bool IsDiApiInstalled()
        {
            Company company = null;

            try
            {
                Type type = Type.GetTypeFromProgID(Company);
                if (type == null)
                {
                    return false;
                }

                company = (Company)Activator.CreateInstance(type);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // The probe instance is released at once, so no COM reference outlives the check.
                if (!ReferenceEquals(company, null))
                {
                    Marshal.FinalReleaseComObject(company);
                }
            }
        }

        /// <summary>
        /// Sets only the server, the server type and the database login, with no company database
        /// or SAP user. Errors come back through exception with a null return instead of being
        /// thrown.
        /// </summary>
        internal static Company GetCompany(DatabaseInformation information, int serverType, out Exception exception)
        {
            exception = null;


            Company company = null;

            try
            {
                company = new CompanyClass();

                company.Server = information.ServerUrl;
                // serverType is the integer value of a BoDataServerTypes member and is cast as is.
                company.DbServerType = (BoDataServerTypes) serverType;

                // Database login is used only when both credentials are non-empty. If either is
                // empty, for example user "sa" with an empty password, trusted authentication is
                // chosen instead.
                if (!string.IsNullOrEmpty(information.Username) && !string.IsNullOrEmpty(information.Password))
                {
                    company.DbUserName = information.Username;
                    company.DbPassword = information.Password;

                    company.UseTrusted = false;
                }
                else
                {
                    company.UseTrusted = true;
                }
            }
            catch (Exception ex)
            {
                exception = ex;

                company = null;
            }

            return company;
        }

        /// <summary>
        /// Same setup as the short overload, plus license server, English language, company
        /// database and SAP user credentials, which gives Connect everything it needs.
        /// </summary>
        internal static Company GetCompany(DatabaseInformation information, int serverType, string database,
            string sapUser, string sapPassword, string licenseServer, out Exception exception)
        {
            exception = null;

            Company company = null;

            try
            {
                company = new CompanyClass();

                company.Server = information.ServerUrl;
                company.LicenseServer = licenseServer;
                company.DbServerType = (BoDataServerTypes) serverType;

                if (!string.IsNullOrEmpty(information.Username) && !string.IsNullOrEmpty(information.Password))
                {
                    company.DbUserName = information.Username;
                    company.DbPassword = information.Password;

                    company.UseTrusted = false;
                }
                else
                {
                    company.UseTrusted = true;
                }

                company.language = BoSuppLangs.ln_English;
                company.CompanyDB = database;
                company.UserName = sapUser;
                company.Password = sapPassword;
            }
            catch (Exception ex)
            {
                exception = ex;

                company = null;
            }

            return company;
        }

        /// <summary>
        /// Either returns true or throws. A failure is logged first and then rethrown, so callers
        /// must catch it to detect a bad connection.
        /// </summary>
        public static bool TestConnection(DatabaseInformation information, int serverType, string database,
            string sapUser, string sapPassword, string licenseServer)
        {
            try
            {

                Company company = null;

                try
                {
                    Exception e;
                    company = GetCompany(information, serverType, database, sapUser, sapPassword, licenseServer, out e);
                    if (e != null)
                    {
                        // A setup error reported by GetCompany is rethrown here so it reaches the
                        // logging catch below.
                        throw e;
                    }

                    int result = company.Connect();
                    // Connect returns 0 on success. Any other code becomes an exception whose
                    // message is the code, " | ", and the DI API's last error text.
                    if (result != 0)
                    {
                        throw new Exception(result + " | " + company.GetLastErrorDescription());
                    }
                }
                finally
                {
                    // Runs after success and failure alike. It disconnects only if the connection
                    // opened, then releases the COM object.
                    if (!ReferenceEquals(company, null) && company.Connected)
                    {
                        company.Disconnect();
                    }

                    if (!ReferenceEquals(company, null))
                    {
                        Marshal.FinalReleaseComObject(company);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Elderix.Logging.Log.WriteDefaultLogEntry("Error testing connection: " + ex);

                throw;
            }
        }
    }
}
