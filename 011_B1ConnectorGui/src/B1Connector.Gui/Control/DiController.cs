/*
 * Checks whether the SAP Business One DI API COM component can be created, and tests a company
 * login with given database details and credentials. TestConnection asks GetCompany for an
 * unconnected company object, and GetCompany hands back any construction error through an out
 * parameter. TestConnection then calls Connect and turns a nonzero result into a
 * DiApiErrorException built by DiApiErrorController. It always disconnects and releases the COM
 * object, logs any failure and rethrows it, so a failed test ends in an exception rather than in
 * false.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using SAPbobsCOM;
using SBO.DiApiErrorHelper.Control;
using SBO.DiApiErrorHelper.Model;
using ServerComponent.Shared.Model;
using Microsoft.Practices.ServiceLocation;
using Common.Logging;

namespace ServerComponent.Wizard.Control
{
    internal static class DiController
    {
        #region Consts

        /// <summary>
        /// ProgID used to look up the DI API Company class in the COM registry.
        /// </summary>
        private const string Company = "SAPbobsCOM.Company";

        #endregion

        #region Static methods

        internal static bool IsDiApiInstalled()
        {
            // Declared outside the try so the finally block can release whatever instance was
            // created, even if a later step fails.
            global::SAPbobsCOM.Company company = null;
            try
            {
                Type type;
                try
                {
                    type = Type.GetTypeFromProgID(Company);
                }
                catch (NotImplementedException)
                {
                    // Mono has no COM registry: ask the SAPbobsCOM assembly beside the program
                    type = typeof(CompanyClass);
                }

                // GetTypeFromProgID returns null when the ProgID is not registered, meaning the DI
                // API is not installed.
                if (type == null)
                {
                    return false;
                }

                // Creating an instance proves the component actually loads; any failure here falls
                // into the catch below and gives false, and the instance is released at once.
                company = (global::SAPbobsCOM.Company)Activator.CreateInstance(type);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // FinalReleaseComObject accepts only COM objects, so this check keeps a plain
                // managed instance, such as one from the fallback type, from making the cleanup
                // throw.
                if (company != null && Marshal.IsComObject(company))
                {
                    Marshal.FinalReleaseComObject(company);
                }
            }
        }

        /// <summary>
        /// Builds the company object without connecting; construction errors come back through the
        /// out parameter with a null result, so the caller decides how to report them.
        /// </summary>
        private static global::SAPbobsCOM.Company GetCompany(DatabaseInformation information, int serverType,
            string database, string sapUser, string sapPassword, out Exception exception)
        {
            exception = null;
            try
            {
                return new CompanyClass
                {
                    Server = information.ServerUrl,
                    DbServerType = (BoDataServerTypes)serverType,
                    DbUserName = information.Username,
                    DbPassword = information.Password,
                    language = BoSuppLangs.ln_English,
                    CompanyDB = database,
                    UserName = sapUser,
                    Password = sapPassword
                };
            }
            catch (Exception e)
            {
                exception = e;
                return null;
            }
        }

        public static bool TestConnection(DatabaseInformation information, int serverType, string database,
            string sapUser, string sapPassword)
        {
            try
            {
                global::SAPbobsCOM.Company company = null;
                try
                {
                    Exception error;
                    company = GetCompany(information, serverType, database, sapUser, sapPassword, out error);

                    // Rethrown here so a construction failure reaches the outer catch and is
                    // logged like a connection failure.
                    if (error != null)
                    {
                        throw error;
                    }

                    // Connect returns 0 on success; any other value is an error code that the next
                    // block turns into an exception.
                    var res = company.Connect();

                    if (res != 0)
                    {
                        var diApiErrorManager = new DiApiErrorController();
                        // The numeric code goes in as a string together with the DI API's last
                        // error text; the last argument tells the helper whether the database is
                        // HANA.
                        var errorDetails = diApiErrorManager.GetErrorDetails(res.ToString(),
                            company.GetLastErrorDescription(),
                            information.FactoryType == FactoryType.Hana);

                        var exception = new DiApiErrorException(errorDetails);
                        
                        throw exception;
                    }
                }
                finally
                {
                    // Runs on success and on failure, so the session is closed only when it was
                    // opened and the COM reference is freed either way.
                    if (company != null)
                    {
                        if (company.Connected)
                        {
                            company.Disconnect();
                        }

                        if (Marshal.IsComObject(company))
                        {
                            Marshal.FinalReleaseComObject(company);
                        }
                    }                        
                }
                

                // Reached only when Connect returned 0 and cleanup finished.
                return true;
            }
            catch (Exception e)
            {
                // Capturing before logging lets Throw rethrow the original exception with its
                // original stack trace, so callers see the real failure instead of false.
                var exception = ExceptionDispatchInfo.Capture(e);
                var logger = ServiceLocator.Current.GetInstance<ILogController>();
                logger.LogMessage($"Error testing connection: {e}", LogEntryType.Error);
                exception.Throw();
            }

            return false;
        }

        #endregion
    }
}
