/*
 * Wraps a single SAP DI API Company session and exposes operations on it for documents, service
 * calls, activities, sales opportunities, business partners, contacts, user-defined field values,
 * user tables and fields, numbering series and employee absences. Most public operations first
 * deserialize a JSON request and call VerifyConnection, which reconnects if the session has
 * dropped. They then either pass the shared _company to a controller created for that call, or
 * drive DI business objects directly and release those COM objects in finally blocks. Failures are
 * logged through the service-located ILogController and rethrown with their original stack trace.
 * The settings in _sapConnection and the live _company are shared by every method; the constructor
 * connects at once, and Close and SwitchToNewConnection tear down or replace that state.
 */
#region

using Common.Interfaces.Model;
using Common.Logging;
using Common.Model;
using Newtonsoft.Json;
using SAPbobsCOM;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Caching;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Microsoft.Practices.ServiceLocation;
using ServerComponent.Shared.Interface;
using ServerComponent.Worker.DiApi.Control.AutoNumberingControllers;
using ServerComponent.Worker.DiApi.Control.CacheControllers;
using ServerComponent.Worker.DiApi.Control.SapBusinessObjectController;
using ServerComponent.Worker.DiApi.Interface;
using ServerComponent.Worker.DiApi.Model;

#endregion

namespace ServerComponent.Worker.DiApi.Control
{
    /// <summary>
    /// No member takes a lock, so every operation reads and replaces the same _company field
    /// without any coordination between calls.
    /// </summary>
    public class DiConnection : IDiConnection
    {
        #region Fields

        /// <summary>
        /// Settings for the current session. ConnectCompany reads them, so a change made by
        /// SwitchToNewConnection only takes effect at the next connect.
        /// </summary>
        private ISapConnectionInformation _sapConnection;
        /// <summary>
        /// Live DI company object, or null after Close or a failed connect. VerifyConnection treats
        /// null the same as a disconnected session and reconnects.
        /// </summary>
        private Company _company;

        #endregion

        #region Constructor

        /// <summary>
        /// Connects eagerly, so construction throws when the DI login fails. No half-built instance
        /// is returned to the caller.
        /// </summary>
        public DiConnection(ISapConnectionInformation sapConnection)
        {
            ServiceLocator.Current.GetInstance<ILogController>()
                .LogMessage($"DiConnection initialized for {sapConnection.Database} | {sapConnection.Username}");

            _sapConnection = sapConnection;
            // Each instance adds its own handler. With several DiConnection objects alive, one
            // unhandled exception is written to the event log once per instance.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            ConnectCompany();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns whatever settings were last assigned. After SwitchToNewConnection these are the
        /// new settings, even if connecting with them failed.
        /// </summary>
        public ISapConnectionInformation DiConnectionSettings
        {
            get { return _sapConnection; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Ensures _company is connected before a DI call. A missing or dropped session gets one
        /// full Close-and-reconnect attempt.
        /// </summary>
        private void VerifyConnection()
        {
            // A dropped session is not reused. Close releases the old COM object, and
            // ConnectCompany builds a new Company from the current settings.
            if (_company == null || !_company.Connected)
            {
                Close();
                ConnectCompany();
            }

            // ConnectCompany already throws when Connect returns a nonzero code. This second check
            // therefore catches the case where Connect reported 0 but Connected is still false.
            if (_company == null || !_company.Connected)
            {
                throw new DiConnectionException("Could not connect to the database", "");
            }
        }

        /// <summary>
        /// Replaces the connection settings and reconnects with them. Any failure is logged and
        /// rethrown unchanged.
        /// </summary>
        public void SwitchToNewConnection(ISapConnectionInformation connectionInformation)
        {
            try
            {
                // Must come before VerifyConnection because ConnectCompany reads _sapConnection.
                // If the connect fails, the new settings stay in place and _company stays null, so
                // the next operation retries with them.
                _sapConnection = connectionInformation;
                // Closing first forces a reconnect even when the old session is still up. Without
                // it, VerifyConnection would see Connected as true and keep using the previous
                // database.
                Close();
                VerifyConnection();
            }
            catch (Exception exception)
            {
                // ExceptionDispatchInfo.Capture followed by Throw rethrows the same exception with
                // its original stack trace intact. The log entry is written between the two steps.
                var exceptionDispatchInfo = ExceptionDispatchInfo.Capture(exception);
                ServiceLocator.Current.GetInstance<ILogController>()
                    .LogMessage($"Unhandled exception (SwitchToNewConnection): {exception}");
                exceptionDispatchInfo.Throw();
            }
        }

        /// <summary>
        /// Creates a document from an AddDocumentRequest and returns the controller's
        /// DiApiCallResult.
        /// </summary>
        public DiApiCallResult AddDocument(string jsonObject)
        {
            // Deserialization runs outside the try block, so malformed JSON propagates without the
            // "Unhandled exception" log entry.
            var deserializedObject = JsonConvert.DeserializeObject<AddDocumentRequest>(jsonObject);

            try
            {
                VerifyConnection();

                // The cast selects the Create member of the add-controller interface. A fresh
                // DiApiDocumentController is built per call, bound to the _company that
                // VerifyConnection just confirmed.
                var result =
                     ((IDiApiAddController<ISapDocument>)new DiApiDocumentController(_company)).Create(deserializedObject.TransferObject);

                return result;
            }
            catch (Exception exception)
            {
                var exceptionDispatchInfo = ExceptionDispatchInfo.Capture(exception);
                ServiceLocator.Current.GetInstance<ILogController>()
                    .LogMessage($"Unhandled exception (AddDocument): {exception}");
                exceptionDispatchInfo.Throw();

                // Never reached, since Throw always throws; it only lets the method end without a
                // return value on this path.
                throw;
            }
        }

        /// <summary>
        /// Same flow as AddDocument, but through the update-controller interface of
        /// DiApiDocumentController.
        /// </summary>
        public DiApiCallResult UpdateDocument(string jsonObject)
        {

            var deserializedObject = JsonConvert.DeserializeObject<UpdateDocumentRequest>(jsonObject);

            try
            {
                VerifyConnection();

                var result =
                     ((IDiApiUpdateController<ISapDocument>)new DiApiDocumentController(_company)).Update(deserializedObject.TransferObject);

                return result;
            }
            catch (Exception exception)
            {
                var exceptionDispatchInfo = ExceptionDispatchInfo.Capture(exception);
                ServiceLocator.Current.GetInstance<ILogController>()
                    .LogMessage($"Unhandled exception (UpdateDocument): {exception}");
                exceptionDispatchInfo.Throw();

                throw;
            }
        }

        /// <summary>
        /// Looks up a special price for a card code, item, quantity and date. The answer is
        /// returned as JSON text inside a DiApiCallResult.
        /// </summary>
        public DiApiCallResult GetSpecialPrice(string jsonObject)
        {
            var deserializedObject = JsonConvert.DeserializeObject<SpecialPricesRequest>(jsonObject);

            try
            {
                VerifyConnection();

                // The controller's result is serialized to a JSON string, because DiApiCallResult
                // is built from text here.
                var serializedObject = JsonConvert.SerializeObject(new SpecialPricesController().GetItemPrice(_company, deserializedObject.CardCode, deserializedObject.ItemCode, deserializedObject.Quantity, deserializedObject.Date));

                return new DiApiCallResult(serializedObject);
            }
            catch (Exception exception)
            {
                var exceptionDispatchInfo = ExceptionDispatchInfo.Capture(exception);
                ServiceLocator.Current.GetInstance<ILogController>()
                    .LogMessage($"Unhandled exception (GetSpecialPrice): {exception}");
                exceptionDispatchInfo.Throw();

                throw;
            }
        }

        /// <summary>
        /// Confirms that the configured SAP user can log in. A cached success skips the DI call;
        /// any other outcome becomes a DiConnectionException with a readable message.
        /// </summary>
        private void ValidateDiApiUserCredentials()
        {
            // Reads a nullable bool, so a missing or expired cache entry yields null and falls
            // through to a live authentication, the same as false.
            var credentialStatus = DiCacheController.Instance.Get<bool?>(_sapConnection.Username, $"Credentials");

            if (credentialStatus == true)
            {
                return;
            }

            // AuthenticateUser caches only a successful match. Every failure therefore
            // re-authenticates on the next validation.
            var authenticationResult = AuthenticateUser();
            if (authenticationResult == AuthenticateUserResultsEnum.aturUsernamePasswordMatch)
            {
                return;
            }

            string errorMessage;
            switch (authenticationResult)
            {
                case AuthenticateUserResultsEnum.aturCompanyNotConnected:
                    // The null-conditional access lets the message be built even when _company is
                    // null; string.Format then renders the company name as empty.
                    errorMessage = string.Format("SAP user '{0}' is not connected to company '{1}'!", _sapConnection.Username, _company?.CompanyName);
                    break;

                case AuthenticateUserResultsEnum.aturDBError:
                    errorMessage = string.Format("Unknown DB errors in DB '{0}'!", _sapConnection.Database);
                    break;

                case AuthenticateUserResultsEnum.aturIllegalPermissions:
                    errorMessage = string.Format("SAP user '{0}' does not have correct permissions in SAP!", _sapConnection.Username);
                    break;

                case AuthenticateUserResultsEnum.aturPasswordExpired:
                    errorMessage = string.Format("SAP user '{0}' password in SAP expired!", _sapConnection.Username);
                    break;

                case AuthenticateUserResultsEnum.aturUserLocked:
                    errorMessage = string.Format("SAP user '{0}' has been locked in SAP!", _sapConnection.Username);
                    break;

                case AuthenticateUserResultsEnum.aturWrongpassword:
                    errorMessage = $"Bad SAP username or password!";
                    break;

                default:
                    errorMessage = "Unknown error authenticating SAP user!";
                    break;
            }

            // The second argument carries the enum's numeric value as text, so callers get both
            // the message and the DI result code.
            throw new DiConnectionException(errorMessage, Convert.ToString((int)authenticationResult));
        }

        /// <summary>
        /// Builds a new Company from _sapConnection and connects it. On a nonzero Connect result,
        /// it releases the object and throws DiConnectionException with the DI error text and code.
        /// </summary>
        private void ConnectCompany()
        {
            int result;
            var errorDescription = string.Empty;
            try
            {
                // Always creates a new COM object. Any previous one must already have been
                // released by Close, as VerifyConnection and SwitchToNewConnection do.
                _company = new Company
                {
                    Server = _sapConnection.DatabaseServer,
                    DbServerType = (BoDataServerTypes)_sapConnection.DatabaseType,
                    CompanyDB = _sapConnection.Database
                };

                // Set Security of SAP Connection
                if (_sapConnection.DatabaseTrustedSecurity)
                {
                    _company.UseTrusted = true;
                }
                else
                {
                    // With trusted security off, the database login comes from the Sa credentials,
                    // which are separate from the application user set below.
                    _company.UseTrusted = false;
                    _company.DbUserName = _sapConnection.SaUsername;
                    _company.DbPassword = _sapConnection.SaPassword;
                }

                // Application-level SAP user and password, used by the DI login in addition to the
                // database login chosen above.
                _company.UserName = _sapConnection.Username;
                _company.Password = _sapConnection.Password;
                _company.language = BoSuppLangs.ln_English;
                // Connect returns 0 on success and a DI error code otherwise. The code is checked
                // after the try block.
                result = _company.Connect();
                // The error text is read while the object still exists, because a failed connect
                // releases it below.
                errorDescription = _company.GetLastErrorDescription();
            }
            catch (Exception exception)
            {
                // Exceptions from creating or configuring the Company, or from Connect, are logged
                // and rethrown with their original stack trace.
                var exceptionDispatchInfo = ExceptionDispatchInfo.Capture(exception);
                ServiceLocator.Current.GetInstance<ILogController>()
                    .LogMessage($"Unhandled exception (ConnectCompany): {exception}");
                exceptionDispatchInfo.Throw();

                throw;
            }

            if (result != 0)
            {
                try
                {
                    // The throw sits inside try/finally so the COM object is fully released and
                    // the field nulled before the exception leaves. The next VerifyConnection then
                    // starts from a clean null state.
                    throw new DiConnectionException(errorDescription, result.ToString());
                }
                finally
                {
                    if (Marshal.IsComObject(_company)) Marshal.FinalReleaseComObject(_company);
                    _company = null;
                }
            }
        }

        /// <summary>
        /// Handler for exceptions nothing else caught; it writes the exception and the terminating
        /// flag to the event log.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            var innerExceptionStack = string.Empty;
            try
            {
                // ExceptionObject is cast to Exception. A thrown non-Exception object makes this
                // cast fail, and that failure goes to the catch below with innerExceptionStack
                // still empty.
                var ex = (Exception)args.ExceptionObject;

                innerExceptionStack = $"CurrentDomain_UnhandledException caught: {ex}Runtime terminating:{args.IsTerminating}";

                // The text joins the exception's ToString output and the IsTerminating flag, so
                // the event entry shows whether the process is going down.
                EventViewerController.WriteToEventViewer(innerExceptionStack);
            }
            catch (Exception exception)
            {
                // A failure while writing the event log entry is logged through ILogController,
                // together with the text built so far, and then rethrown.
                var exceptionDispatchInfo = ExceptionDispatchInfo.Capture(exception);
                ServiceLocator.Current.GetInstance<ILogController>()
                    .LogMessage($"Unhandled exception (CurrentDomain_UnhandledException): {exception} Inner: {innerExceptionStack}");
                exceptionDispatchInfo.Throw();
            }
        }

        /// <summary>
        /// Disconnects and releases the current company. Calling it when _company is already null
        /// does nothing, so repeated calls are harmless.
        /// </summary>
        public void Close()
        {
            try
            {
                if (_company != null)
                {
                    try
                    {
                        // Errors from Connected or Disconnect are swallowed so the finally block
                        // below always runs and the field is always reset.
                        try
                        {
                            if (_company.Connected)
                            {
                                _company.Disconnect();
                            }
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                    finally
                    {
                        // FinalReleaseComObject drops every runtime reference to this wrapper at
                        // once. Any other code still holding this Company object can no longer use
                        // it.
                        if (Marshal.IsComObject(_company)) Marshal.FinalReleaseComObject(_company);
                        _company = null;
                    }
                }
            }
            catch (Exception exception)
            {
                var exceptionDispatchInfo = ExceptionDispatchInfo.Capture(exception);
                ServiceLocator.Current.GetInstance<ILogController>()
                    .LogMessage($"Unhandled exception (Close): {exception}");
                exceptionDispatchInfo.Throw();
            }
        }

        #region .: ServiceCall :.

        /// <summary>
        /// Creates a service call from the request's transport object and returns the
        /// ServiceCallController result.
        /// </summary>
        public DiApiCallResult CreateNewServiceCall(string jsonObject)
        {
            var deserializedObject = JsonConvert.DeserializeObject<NewServiceCallRequest>(jsonObject);
            var serviceCall = deserializedObject.ServiceCallTransportObject;

            try
            {
                VerifyConnection();

                var diApiCallResult = new ServiceCallController(_company).Create(serviceCall);

                return diApiCallResult;
            }
            catch (Exception exception)
            {
                var exceptionDispatchInfo = ExceptionDispatchInfo.Capture(exception);
                ServiceLocator.Current.GetInstance<ILogController>()
                    .LogMessage($"Unhandled exception (CreateNewServiceCall): {exception}");
                exceptionDispatchInfo.Throw();

                throw;
            }
        }

        /// <summary>
        /// Updates a service call. Nothing is returned, so failures surface only as exceptions.
        /// </summary>
        public void UpdateServiceCall(string jsonObject)
        {
            var deserializedObject = JsonConvert.DeserializeObject<UpdateServiceCallRequest>(jsonObject);
            var serviceCall = deserializedObject.ServiceCallTransportObject;

            try
            {
                VerifyConnection();

                new ServiceCallController(_company).Update(serviceCall);
            }
            catch (Exception exception)
            {
                var exceptionDispatchInfo = ExceptionDispatchInfo.Capture(exception);
                ServiceLocator.Current.GetInstance<ILogController>()
                    .LogMessage($"Unhandled exception (UpdateServiceCall): {exception}");
                exceptionDispatchInfo.Throw();
            }
        }

        #endregion

        #region .: Activity :.

        /// <summary>
        /// Creates an activity and returns the new record's primary key as a string, taken from the
        /// controller result.
        /// </summary>
        public string CreateActivity(string jsonObject)
        {
            var activityTransportObject = JsonConvert.DeserializeObject<ActivityTransportObject>(jsonObject);

            try
            {
                VerifyConnection();
                var activityCode = new ActivityController(_company).Create(activityTransportObject).GetNewPrimaryKeyAsString();

                return activityCode;
            }
            catch (Exception exception)
            {
                var exceptionDispatchInfo = ExceptionDispatchInfo.Capture(exception);
                ServiceLocator.Current.GetInstance<ILogController>()
                    .LogMessage($"Unhandled exception (CreateActivity): {exception}");
                exceptionDispatchInfo.Throw();

                throw;
            }
        }

        /// <summary>
        /// Updates an activity from the deserialized transport object. Errors are logged and
        /// rethrown.
        /// </summary>
        public void UpdateActivity(string jsonObject)
        {
            var activityTransportObject = JsonConvert.DeserializeObject<ActivityTransportObject>(jsonObject);

            try
            {
                VerifyConnection();

                new ActivityController(_company).Update(activityTransportObject);
            }
            catch (Exception exception)
            {
                var exceptionDispatchInfo = ExceptionDispatchInfo.Capture(exception);
                ServiceLocator.Current.GetInstance<ILogController>()
                    .LogMessage($"Unhandled exception (UpdateActivity): {exception}");
                exceptionDispatchInfo.Throw();
            }
        }

        /// <summary>
        /// Deletes the activity named by the request's PrimaryKey and passes on the controller's
        /// result.
        /// </summary>
        public DiApiCallResult DeleteActivity(string jsonObject)
        {
            var deserializedObject = JsonConvert.DeserializeObject<DeleteActivityRequest>(jsonObject);
            try
            {
                VerifyConnection();

                return new ActivityController(_company).Delete(deserializedObject.PrimaryKey);
            }
            catch (Exception exception)
            {
                var exceptionDispatchInfo = ExceptionDispatchInfo.Capture(exception);
                ServiceLocator.Current.GetInstance<ILogController>()
                    .LogMessage($"Unhandled exception (DeleteActivity): {exception}");
                exceptionDispatchInfo.Throw();

                throw;
            }
        }

        /// <summary>
        /// Changes only an activity's date and time, using the whole deserialized request. On
        /// success it returns DiApiCallResult.Empty.
        /// </summary>
        public DiApiCallResult UpdateActivityDateAndTime(string jsonObject)
        {
            var deserializedObject = JsonConvert.DeserializeObject<UpdateDateAndTimeActivityRequest>(jsonObject);
            try
            {
                VerifyConnection();

                new ActivityController(_company).UpdateActivityDateAndTime(deserializedObject);

                return DiApiCallResult.Empty;
            }
            catch (Exception exception)
            {
                var exceptionDispatchInfo = ExceptionDispatchInfo.Capture(exception);
                ServiceLocator.Current.GetInstance<ILogController>()
                    .LogMessage($"Unhandled exception (UpdateActivityDateAndTime): {exception}");
                exceptionDispatchInfo.Throw();

                throw;
            }
        }

        #endregion

        #region .: Opportunity :.

        /// <summary>
        /// Updates a sales opportunity from the transport object nested inside the request.
        /// </summary>
        public void UpdateSalesOpportunity(string jsonObject)
        {
            var deserializedObject = JsonConvert.DeserializeObject<UpdateSalesOpportunityRequest>(jsonObject);
            var transportObject = deserializedObject.SalesOpportunityTransportObject;

            try
            {
                VerifyConnection();

                new OpportunityController(_company).Update(transportObject);
            }
            catch (Exception exception)
            {
                var exceptionDispatchInfo = ExceptionDispatchInfo.Capture(exception);
                ServiceLocator.Current.GetInstance<ILogController>()
                    .LogMessage($"Unhandled exception (UpdateSalesOpportunity): {exception}");
                exceptionDispatchInfo.Throw();
            }
        }

        /// <summary>
        /// Creates a sales opportunity and returns the OpportunityController result.
        /// </summary>
        public DiApiCallResult CreateNewSalesOpportunity(string jsonObject)
        {
            var deserializedObject = JsonConvert.DeserializeObject<AddSalesOpportunityRequest>(jsonObject);
            var transportObject = deserializedObject.SalesOpportunityTransportObject;

            try
            {
                VerifyConnection();

                var diApiCallResult = new OpportunityController(_company)
                    .Create(transportObject);

                return diApiCallResult;
            }
            catch (Exception exception)
            {
                var exceptionDispatchInfo = ExceptionDispatchInfo.Capture(exception);
                ServiceLocator.Current.GetInstance<ILogController>()
                    .LogMessage($"Unhandled exception (CreateNewSalesOpportunity): {exception}");
                exceptionDispatchInfo.Throw();

                throw;
            }
        }

        #endregion

        #region .: BusinessPartner :.

        /// <summary>
        /// Creates a business partner and returns its new key as a string. Its failures are logged
        /// under the tag "NewBusinessPartner".
        /// </summary>
        public string AddBusinessPartner(string jsonObject)
        {
            var bpTransportObject = JsonConvert.DeserializeObject<BusinessPartnerTransportObject>(jsonObject);

            try
            {
                VerifyConnection();
                
                var cardCode = new BusinessPartnerController(_company).Create(bpTransportObject)
                    .GetNewPrimaryKeyAsString();

                return cardCode;
            }
            catch (Exception exception)
            {
                var exceptionDispatchInfo = ExceptionDispatchInfo.Capture(exception);
                ServiceLocator.Current.GetInstance<ILogController>()
                    .LogMessage($"Unhandled exception (NewBusinessPartner): {exception}");
                exceptionDispatchInfo.Throw();

                throw;
            }
        }

        /// <summary>
        /// Updates a business partner. Failures are logged under the short tag "Update".
        /// </summary>
        public void UpdateBusinessPartner(string jsonObject)
        {
            var bpTransportObject = JsonConvert.DeserializeObject<BusinessPartnerTransportObject>(jsonObject);

            try
            {
                VerifyConnection();

                new BusinessPartnerController(_company).Update(bpTransportObject);
            }
            catch (Exception exception)
            {
                var exceptionDispatchInfo = ExceptionDispatchInfo.Capture(exception);
                ServiceLocator.Current.GetInstance<ILogController>()
                    .LogMessage($"Unhandled exception (Update): {exception}");
                exceptionDispatchInfo.Throw();
            }
        }

        #endregion

        #region .: ContactPerson :.

        /// <summary>
        /// Creates a contact person and returns its new key as a string. Failures are logged under
        /// the tag "NewContactPerson".
        /// </summary>
        public string AddContact(string jsonObject)
        {
            var contactPersonTranpostObject = JsonConvert.DeserializeObject<ContactPersonTransportObject>(jsonObject);

            try
            {
                VerifyConnection();
                
                var contactCode = new ContactPersonController(_company).Create(contactPersonTranpostObject)
                    .GetNewPrimaryKeyAsString();

                return contactCode;
            }
            catch (Exception exception)
            {
                var exceptionDispatchInfo = ExceptionDispatchInfo.Capture(exception);
                ServiceLocator.Current.GetInstance<ILogController>()
                    .LogMessage($"Unhandled exception (NewContactPerson): {exception}");
                exceptionDispatchInfo.Throw();

                throw;
            }
        }

        /// <summary>
        /// Updates a contact person from the deserialized transport object. Errors are logged and
        /// rethrown.
        /// </summary>
        public void UpdateContactPerson(string jsonObject)
        {
            var contactPersonTransportObject = JsonConvert.DeserializeObject<ContactPersonTransportObject>(jsonObject);

            try
            {
                VerifyConnection();

                new ContactPersonController(_company).Update(contactPersonTransportObject);
            }
            catch (Exception exception)
            {
                var exceptionDispatchInfo = ExceptionDispatchInfo.Capture(exception);
                ServiceLocator.Current.GetInstance<ILogController>()
                    .LogMessage($"Unhandled exception (UpdateContactPerson): {exception}");
                exceptionDispatchInfo.Throw();
            }
        }

        #endregion

        #region .: Links :.

        /// <summary>
        /// Adds or updates a contact on a business partner, matching it by name. It then saves the
        /// whole partner with Update.
        /// </summary>
        public void CreateLink(string jsonObject)
        {
            var deserializedObject = JsonConvert.DeserializeObject<BpLinkRequest>(jsonObject);
            
            try
            {
                VerifyConnection();

                BusinessPartners bpMaster = null;

                try
                {
                    // A separate BusinessPartners object is created for this call and loaded by
                    // CardCode. It is fully released in the outer finally block.
                    bpMaster = (BusinessPartners)_company.GetBusinessObject(BoObjectTypes.oBusinessPartners);
                    bpMaster.GetByKey(deserializedObject.CardCode);

                    // The contact collection is a COM object in its own right. It is released
                    // separately in the inner finally block.
                    var cp = bpMaster.ContactEmployees;

                    try
                    {
                        // When the current contact line has no name, that line is filled in place.
                        // In that case neither the search nor Add runs.
                        if (!string.IsNullOrEmpty(cp.Name))
                        {
                            var found = false;
                            for (var i = 0; i < cp.Count; i++)
                            {
                                cp.SetCurrentLine(i);
                                // Names are compared after ToUpperInvariant, so "abc" and "ABC"
                                // count as the same contact.
                                if (cp.Name.ToUpperInvariant() == deserializedObject.Name.ToUpperInvariant())
                                {
                                    found = true;
                                    // Breaking leaves the matched line current. The assignments
                                    // below then overwrite that contact instead of creating a
                                    // duplicate.
                                    break;
                                }
                            }

                            if (!found)
                            {
                                // No existing contact has this name, so a new line is added for
                                // the assignments below to fill.
                                cp.Add();
                            }
                        }

                        // Name is always written, while the optional fields that follow are
                        // written only when non-empty. A blank value in the request leaves the
                        // stored one unchanged.
                        cp.Name = deserializedObject.Name;
                        if (!string.IsNullOrEmpty(deserializedObject.Salutation))
                        {
                            cp.Title = deserializedObject.Salutation;
                        }

                        if (!string.IsNullOrEmpty(deserializedObject.Role))
                        {
                            cp.Position = deserializedObject.Role;
                        }

                        // Gender is written every time, by casting the request's numeric value
                        // straight to BoGenderTypes.
                        cp.Gender = (BoGenderTypes)deserializedObject.Gender;

                        if (!string.IsNullOrEmpty(deserializedObject.Phone1))
                        {
                            cp.Phone1 = deserializedObject.Phone1;
                        }

                        if (!string.IsNullOrEmpty(deserializedObject.Mobile))
                        {
                            cp.MobilePhone = deserializedObject.Mobile;
                        }

                        if (!string.IsNullOrEmpty(deserializedObject.Email))
                        {
                            cp.E_Mail = deserializedObject.Email;
                        }

                        // Update saves the whole business partner, including the contact line. A
                        // nonzero result becomes a DiConnectionException carrying the DI error
                        // text.
                        var result = bpMaster.Update();
                        if (result != 0)
                        {
                            throw new DiConnectionException(_company.GetLastErrorDescription(), result.ToString());
                        }
                    }
                    finally
                    {
                        if (Marshal.IsComObject(cp)) Marshal.FinalReleaseComObject(cp);
                    }
                }
                finally
                {
                    if (bpMaster != null)
                    {
                        if (Marshal.IsComObject(bpMaster)) Marshal.FinalReleaseComObject(bpMaster);
                    }

                    // Forces a full garbage collection after the explicit releases, so wrappers
                    // for other COM objects created during the call are reclaimed straight away.
                    GC.Collect();
                }
            }
            catch (Exception exception)
            {
                var exceptionDispatchInfo = ExceptionDispatchInfo.Capture(exception);
                ServiceLocator.Current.GetInstance<ILogController>()
                    .LogMessage($"Unhandled exception (CreateLink): {exception}");
                exceptionDispatchInfo.Throw();
            }
        }

        #endregion

        #region .: User Defined Fields [Udf] :.

        /// <summary>
        /// Writes one user-defined field on a business partner or one of its contacts, converting
        /// the value according to the requested UdfType.
        /// </summary>
        public void UpdateUdf(string jsonObject)
        {
            var deserializedObject = JsonConvert.DeserializeObject<UdfUpdateRequest>(jsonObject);
            try
            {
                VerifyConnection();

                BusinessPartners bpMaster = null;

                try
                {
                    bpMaster = (BusinessPartners)_company.GetBusinessObject(BoObjectTypes.oBusinessPartners);
                    bpMaster.GetByKey(deserializedObject.CardCode);

                    Fields fields = null;

                    // A ContactPersonCode of 0 selects the business partner's own user fields
                    // instead of a contact's.
                    if (deserializedObject.ContactPersonCode == 0)
                    {
                        fields = bpMaster.UserFields.Fields;
                    }
                    else
                    {
                        var cp = bpMaster.ContactEmployees;

                        // Contacts are scanned by InternalCode. If none matches, fields stays null
                        // and the method ends without writing anything or raising an error.
                        for (var i = 0; i < cp.Count; i++)
                        {
                            cp.SetCurrentLine(i);
                            if (cp.InternalCode != deserializedObject.ContactPersonCode)
                            {
                                continue;
                            }

                            fields = cp.UserFields.Fields;
                            break;
                        }
                    }

                    if (fields != null)
                    {
                        var alias = deserializedObject.Alias;
                        // The alias gets the "U_" prefix only if it is missing: "Color" becomes
                        // "U_Color", and "U_Color" is left as is.
                        if (!alias.StartsWith("U_"))
                        {
                            alias = $"U_{alias}";
                        }

                        switch (deserializedObject.Type)
                        {
                            // Strings and booleans are both stored as text from ToString; a bool
                            // Value is written as "True" or "False".
                            case UdfType.STRING:
                            case UdfType.BOOLEAN:

                                fields.Item(alias).Value = deserializedObject.Value.ToString();
                                break;

                            // The value goes through Int32 and back to invariant text, so a value
                            // of "42" is written as "42" whatever the server's culture is.
                            case UdfType.NUMBER:

                                fields.Item(alias).Value = Convert.ToInt32(deserializedObject.Value, CultureInfo.InvariantCulture).ToString(
                                    CultureInfo.InvariantCulture);

                                break;

                            // Invariant culture on both sides means "3.5" stays "3.5" and is never
                            // rewritten with a comma as the decimal separator.
                            case UdfType.FLOAT:

                                fields.Item(alias).Value = Convert.ToDouble(deserializedObject.Value, CultureInfo.InvariantCulture).ToString(
                                    CultureInfo.InvariantCulture);

                                break;

                            case UdfType.DATETIME:
                                // Unlike the other branches, the date is assigned as a DateTime
                                // object, not as text.
                                fields.Item(alias).Value = Convert.ToDateTime(deserializedObject.Value, CultureInfo.InvariantCulture);
                                break;

                            default:
                                // Any other UdfType value throws here. The exception is caught and
                                // logged by the outer handler.
                                throw new ArgumentOutOfRangeException();
                        }

                        var result = bpMaster.Update();

                        if (result != 0)
                        {
                            throw new DiConnectionException(_company.GetLastErrorDescription(), result.ToString());
                        }
                    }
                }
                finally
                {
                    if (bpMaster != null)
                    {
                        if (Marshal.IsComObject(bpMaster)) Marshal.FinalReleaseComObject(bpMaster);
                    }

                    GC.Collect();
                }
            }
            catch (Exception exception)
            {
                var exceptionDispatchInfo = ExceptionDispatchInfo.Capture(exception);
                ServiceLocator.Current.GetInstance<ILogController>()
                    .LogMessage($"Unhandled exception (UpdateBusinessPartnerUdf): {exception}");
                exceptionDispatchInfo.Throw();
            }
        }

        #endregion //User Defined Fields [Udf]

        #region .: UserDefinedTables :.

        /// <summary>
        /// Creates a user-defined table with the given name, description and table type. It maps
        /// the local TableType onto BoUTBTableType.
        /// </summary>
        public void UserDefinedTablesAdd(string tableName, string tableDescription, TableType tableType)
        {
            try
            {
                VerifyConnection();
                UserTablesMD tbl = null;

                try
                {
                    tbl = (UserTablesMD)_company.GetBusinessObject(
                        BoObjectTypes.oUserTables);

                    tbl.TableName = tableName;

                    tbl.TableDescription = tableDescription;

                    // A one-to-one enum mapping. An unknown value throws before Add is ever
                    // called, so no table is created.
                    switch (tableType)
                    {
                        case TableType.NoObject:
                            tbl.TableType = BoUTBTableType.bott_NoObject;
                            break;

                        case TableType.MasterData:
                            tbl.TableType = BoUTBTableType.bott_MasterData;

                            break;

                        case TableType.MasterDataLines:
                            tbl.TableType = BoUTBTableType.bott_MasterDataLines;

                            break;

                        case TableType.Document:
                            tbl.TableType = BoUTBTableType.bott_Document;

                            break;

                        case TableType.DocumentLines:
                            tbl.TableType = BoUTBTableType.bott_DocumentLines;

                            break;

                        default:
                            throw new ArgumentOutOfRangeException(nameof(tableType));
                    }

                    // A nonzero result from Add becomes a MetadataExecption carrying the DI error
                    // text, the code and a "name - description" label.
                    var result = tbl.Add();
                    if (result != 0)
                    {
                        throw new MetadataExecption(_company.GetLastErrorDescription(), result.ToString(), $"{tableName} - {tableDescription}");
                    }
                }
                finally
                {
                    if (tbl != null)
                    {
                        if (Marshal.IsComObject(tbl)) Marshal.FinalReleaseComObject(tbl);
                    }

                    GC.Collect();
                }
            }
            catch (Exception exception)
            {
                var exceptionDispatchInfo = ExceptionDispatchInfo.Capture(exception);
                ServiceLocator.Current.GetInstance<ILogController>()
                    .LogMessage($"Unhandled exception (UserDefinedTablesAdd): {exception}");
                exceptionDispatchInfo.Throw();
            }
        }

        #endregion

        #region .: User Defined Fields :.

        /// <summary>
        /// Creates a user-defined field. It maps the local type and subtype enums onto DI enums,
        /// and SetType checks that the pair is allowed before Add runs.
        /// </summary>
        public void UserDefinedFieldsAdd(string tableUid, string fieldUid, string description, int size, FieldTypes type,
            FieldSubTypes subType, string defaultValue, bool mandatory, string linkedTable)
        {
            try
            {
                // Works on _company as it stands. This method makes no VerifyConnection call, so
                // the session must already be connected.
                UserFieldsMD field = null;

                try
                {
                    field = (UserFieldsMD)_company.GetBusinessObject(BoObjectTypes.oUserFields);

                    field.TableName = tableUid;

                    field.Name = fieldUid;

                    field.Description = description;

                    field.LinkedTable = linkedTable;

                    field.DefaultValue = defaultValue;

                    field.Mandatory = mandatory ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                    // EditSize is given the same value as Size.
                    field.Size = size;
                    field.EditSize = size;
                    BoFieldTypes foundType;

                    // Maps each local FieldTypes value to the DI field type of the same name. An
                    // unmapped value throws before any metadata is written.
                    switch (type)
                    {
                        case FieldTypes.db_Alpha:
                            foundType = BoFieldTypes.db_Alpha;
                            break;

                        case FieldTypes.db_Memo:
                            foundType = BoFieldTypes.db_Memo;
                            break;

                        case FieldTypes.db_Numeric:
                            foundType = BoFieldTypes.db_Numeric;
                            break;

                        case FieldTypes.db_Date:
                            foundType = BoFieldTypes.db_Date;
                            break;

                        case FieldTypes.db_Float:
                            foundType = BoFieldTypes.db_Float;
                            break;

                        default:
                            throw new ArgumentOutOfRangeException(nameof(type));
                    }

                    BoFldSubTypes foundSubType;
                    // Maps each local FieldSubTypes value to the BoFldSubTypes value of the same
                    // name, with the same rule for unmapped values.
                    switch (subType)
                    {
                        case FieldSubTypes.st_None:
                            foundSubType = BoFldSubTypes.st_None;
                            break;

                        case FieldSubTypes.st_Phone:
                            foundSubType = BoFldSubTypes.st_Phone;
                            break;

                        case FieldSubTypes.st_Percentage:
                            foundSubType = BoFldSubTypes.st_Percentage;
                            break;

                        case FieldSubTypes.st_Address:
                            foundSubType = BoFldSubTypes.st_Address;
                            break;

                        case FieldSubTypes.st_Link:
                            foundSubType = BoFldSubTypes.st_Link;
                            break;

                        case FieldSubTypes.st_Image:
                            foundSubType = BoFldSubTypes.st_Image;
                            break;

                        case FieldSubTypes.st_Measurement:
                            foundSubType = BoFldSubTypes.st_Measurement;
                            break;

                        case FieldSubTypes.st_Price:
                            foundSubType = BoFldSubTypes.st_Price;
                            break;

                        case FieldSubTypes.st_Quantity:
                            foundSubType = BoFldSubTypes.st_Quantity;
                            break;

                        case FieldSubTypes.st_Rate:
                            foundSubType = BoFldSubTypes.st_Rate;
                            break;

                        case FieldSubTypes.st_Sum:
                            foundSubType = BoFldSubTypes.st_Sum;
                            break;

                        case FieldSubTypes.st_Time:
                            foundSubType = BoFldSubTypes.st_Time;
                            break;

                        default:
                            throw new ArgumentOutOfRangeException(nameof(subType));
                    }

                    // SetType runs before Add, so a type and subtype pair it rejects throws before
                    // anything is created in the database.
                    SetType(tableUid, fieldUid, field, foundType, foundSubType);

                    // A nonzero result from Add becomes a MetadataExecption labelled "field -
                    // table".
                    var addResult = field.Add();
                    if (addResult != 0)
                    {
                        throw new MetadataExecption(_company.GetLastErrorDescription(), addResult.ToString(), $"{fieldUid} - {tableUid}");
                    }
                }
                finally
                {
                    if (field != null)
                    {
                        if (Marshal.IsComObject(field)) Marshal.FinalReleaseComObject(field);
                    }

                    GC.Collect();
                }
            }
            catch (Exception exception)
            {
                var exceptionDispatchInfo = ExceptionDispatchInfo.Capture(exception);
                ServiceLocator.Current.GetInstance<ILogController>()
                    .LogMessage($"Unhandled exception (UserDefinesFieldsAdd): {exception}");
                exceptionDispatchInfo.Throw();
            }
        }

        /// <summary>
        /// Checks which subtypes each field type accepts, then sets SubType and finally Type. A
        /// disallowed pair throws MetadataExecption with code "-1".
        /// </summary>
        private static void SetType(string tableName, string uid, IUserFieldsMD ufMd, BoFieldTypes type, BoFldSubTypes subType)
        {
            switch (type)
            {
                case BoFieldTypes.db_Alpha:
                    switch (subType)
                    {
                        // db_Alpha accepts st_None, st_Address, st_Phone and st_Image. For
                        // example, db_Alpha with st_Price throws.
                        case BoFldSubTypes.st_None:
                        case BoFldSubTypes.st_Address:
                        case BoFldSubTypes.st_Phone:
                        case BoFldSubTypes.st_Image:
                            ufMd.SubType = subType;
                            break;

                        default:
                            throw new MetadataExecption("Invalid type for field", "-1", $"{tableName} - {uid}");
                    }

                    break;

                case BoFieldTypes.db_Date:

                    // db_Date accepts only st_None or st_Time.
                    if (subType != BoFldSubTypes.st_None && subType != BoFldSubTypes.st_Time)
                    {
                        throw new MetadataExecption("Invalid type for field", "-1", $"{tableName} - {uid}");
                    }

                    ufMd.SubType = subType;
                    break;

                case BoFieldTypes.db_Float:
                    switch (subType)
                    {
                        // db_Float needs one of the listed numeric subtypes, and st_None is not
                        // among them. So db_Float with st_None throws.
                        case BoFldSubTypes.st_Rate:
                        case BoFldSubTypes.st_Sum:
                        case BoFldSubTypes.st_Price:
                        case BoFldSubTypes.st_Quantity:
                        case BoFldSubTypes.st_Percentage:
                        case BoFldSubTypes.st_Measurement:
                            ufMd.SubType = subType;
                            break;

                        default:
                            throw new MetadataExecption("Invalid type for field", "-1", $"{tableName} - {uid}");
                    }

                    break;

                case BoFieldTypes.db_Memo:

                    // db_Memo accepts only st_None or st_Link.
                    if (subType != BoFldSubTypes.st_None && subType != BoFldSubTypes.st_Link)
                    {
                        throw new MetadataExecption("Invalid type for field", "-1", $"{tableName} - {uid}");
                    }

                    ufMd.SubType = subType;
                    break;

                case BoFieldTypes.db_Numeric:

                    // db_Numeric accepts only st_None.
                    if (subType != BoFldSubTypes.st_None)
                    {
                        throw new MetadataExecption("Invalid type for field", "-1", $"{tableName} - {uid}");
                    }

                    ufMd.SubType = subType;
                    break;
            }

            // Type is set after SubType and is reached only when the pair passed its check.
            ufMd.Type = type;
        }

        #endregion

        #region .: AutoNumbering Series :.

        /// <summary>
        /// Builds a JSON object holding the numbering series the user may use for three document
        /// types, the default series for each type and the database name.
        /// </summary>
        public string NumberingSeriesForBpTypeAsValidValues(string jsonObject)
        {
            var result = new List<NumberingSeries>();

            // All three calls append to the same list; each NumberingSeries records its
            // DocumentType so the entries can be told apart later.
            GetNumberingSeriesForDocumentType(result, DocumentType.BusinessPartner);
            GetNumberingSeriesForDocumentType(result, DocumentType.CreditInvoice);
            GetNumberingSeriesForDocumentType(result, DocumentType.DebitInvoice);

            // Each GetDefaultNumberingSeries call obtains its own series service and parameter
            // object.
            var defaultSeriesNumbersDictionary = new Dictionary<DocumentType, int>()
            {
                { DocumentType.BusinessPartner, GetDefaultNumberingSeries(DocumentType.BusinessPartner)},
                { DocumentType.CreditInvoice, GetDefaultNumberingSeries(DocumentType.CreditInvoice)},
                { DocumentType.DebitInvoice, GetDefaultNumberingSeries(DocumentType.DebitInvoice)}
            };


            return JsonConvert.SerializeObject(new NumberingSeriesCacheObject(_sapConnection.Database, defaultSeriesNumbersDictionary, result));
        }


        /// <summary>
        /// Asks the series service for the default series of one document type. Only the Series
        /// number is returned.
        /// </summary>
        private int GetDefaultNumberingSeries(DocumentType documentType)
        {
            var service = GetSeriesService();
            var request = GetDocumentTypeParams(service);
            switch (documentType)
            {
                case DocumentType.BusinessPartner:
                case DocumentType.CreditInvoice:
                    // Both business-partner kinds use document "2" and are told apart by the
                    // subtype string. "191" is used without a subtype.
                    request.Document = "2";
                    request.DocumentSubType = BusinessPartnerNumberingSeriesTypeController.GetStringValueFromType(documentType);
                    break;
                case DocumentType.DebitInvoice:
                    request.Document = "191";
                    break;
            }

            var defaultSeriesValue=service.GetDefaultSeries(request).Series;

            return defaultSeriesValue;

        }

        /// <summary>
        /// Appends every series of one document type that the current user may use. Manual series
        /// are always included; the others are included only if their group is not in the user's
        /// no-access list.
        /// </summary>
        private void GetNumberingSeriesForDocumentType(List<NumberingSeries> result, DocumentType documentType)
        {
            try
            {
                var service = GetSeriesService();
                var request = GetDocumentTypeParams(service);
                switch (documentType)
                {
                    case DocumentType.BusinessPartner:
                    case DocumentType.CreditInvoice:
                        request.Document = "2";
                        request.DocumentSubType = BusinessPartnerNumberingSeriesTypeController.GetStringValueFromType(documentType);
                        break;
                    case DocumentType.DebitInvoice:
                        request.Document = "191";
                        break;
                }

                // Returns all series defined for the document and subtype set on the request.
                // Filtering happens in the loop below.
                var response = service.GetDocumentSeries(request);

                // The user's permission list is fetched once per call and then checked for every
                // series.
                var grController = new UserPermissionController((SBObob)_company.GetBusinessObject(BoObjectTypes.BoBridge));
                var userNoAccessSeriesGroups = grController.GetUserPermissionsNoAllowed(_company.UserName);

                for (var i = 0; i < response.Count; i++)
                {
                    var series = new NumberingSeries();
                    series.DocumentType = documentType;
                    var responseItem = response.Item(i);
                    series.SeriesNumber = responseItem.Series;
                    series.SeriesName = responseItem.Name;

                    // Runs one IsManual query per series, through the data layer built from
                    // _sapConnection.
                    var isManual = DatabaseConnectionController.GetDataLayerInstance(_sapConnection).GetValueAsBoolean($@"SELECT IsManual FROM NNM1 WHERE Series = {responseItem.Series}", SBO.QueryParsingOptions.None);
                    if (isManual)
                    {
                        series.IsManual = true;
                        // do not verify if accesspermission for 'Manual' series, since its not exists.
                        result.Add(series);
                        continue;
                    }

                    // The group code is converted to its string form so it can be compared with
                    // the entries in the no-access list.
                    var seriesGroup = BoSeriesGroupEnumTypeController.GetStringValueFromType(responseItem.GroupCode);
                    if (!userNoAccessSeriesGroups.Contains(seriesGroup))
                    {
                        result.Add(series);
                    }
                }
            }
            catch (Exception exception)
            {
                var exceptionDispatchInfo = ExceptionDispatchInfo.Capture(exception);
                ServiceLocator.Current.GetInstance<ILogController>()
                    .LogMessage($"Unhandled exception (GetNumberingSeriesForBpType): {exception}");
                exceptionDispatchInfo.Throw();
            }
        }

        /// <summary>
        /// Gets the series service from _company's company service. A new object is fetched on
        /// every call.
        /// </summary>
        private SeriesService GetSeriesService()
        {
            return (SeriesService)_company.GetCompanyService().GetBusinessService(ServiceTypes.SeriesService);
        }

        /// <summary>
        /// Asks the series service for an empty document-type parameter object, which the callers
        /// then fill in.
        /// </summary>
        private DocumentTypeParams GetDocumentTypeParams(ISeriesService service)
        {
            return (DocumentTypeParams)service.GetDataInterface(SeriesServiceDataInterfaces.ssdiDocumentTypeParams);
        }


        #endregion

        #region .: Absence Registration :.

        /// <summary>
        /// Adds an absence line to an employee and saves it. Some inputs make it return early
        /// without saving anything.
        /// </summary>
        public void AddNewAbsenceRegistration(string jsonObject)
        {
            var absenceInformation = JsonConvert.DeserializeObject<AbsenceInformation>(jsonObject);

            try
            {
                VerifyConnection();

                EmployeesInfo employee = null;

                try
                {
                    employee = (EmployeesInfo)_company.GetBusinessObject(BoObjectTypes.oEmployeesInfo);


                    var employeeId = absenceInformation.EmployeeId;

                    // An employee ID of 0 returns without a change. The finally block still
                    // releases the employee object.
                    if (employeeId == 0)
                    {
                        return;
                    }

                    employee.GetByKey(employeeId);

                    var ea = employee.AbsenceInfo;

                    // A current line with LineNum greater than 0 means existing data, so a new
                    // line is added. With LineNum 0, the current line is filled instead.
                    if (ea.LineNum > 0)
                    {
                        ea.Add();
                    }

                    ea.EmployeeID = employeeId;

                    var from = absenceInformation.FromDate;
                    var to = absenceInformation.ToDate;

                    // When ToDate is earlier than FromDate, the method returns before Update.
                    // Nothing is saved, including any line added above.
                    if (DateTime.Compare(to, from) < 0)
                    {
                        return;
                    }

                    ea.ToDate = to;
                    ea.FromDate = from;

                    var approvedBy = absenceInformation.ApprovedByEmpId;

                    // An approver ID of 0 means none was given, so the confirmer number is left
                    // unset.
                    if (approvedBy != 0)
                    {
                        ea.ConfirmerNumber = approvedBy;
                    }

                    var reason = absenceInformation.Reason;

                    if (!string.IsNullOrWhiteSpace(reason))
                    {
                        ea.Reason = reason;
                    }

                    var udfUpdateRequests = absenceInformation.UdfUpdateRequests;
                    // UDF values go through UdfController onto the absence line's own user fields,
                    // and only when the request lists any.
                    if (udfUpdateRequests.Count > 0)
                    {
                        var fields = ea.UserFields.Fields;
                        new UdfController().UpdateUdfs(fields, udfUpdateRequests);
                    }

                    // Update saves the whole employee record, including the new absence line. A
                    // nonzero result throws with the DI error text.
                    var result = employee.Update();
                    if (result != 0)
                    {
                        throw new DiConnectionException(_company.GetLastErrorDescription(), result.ToString());
                    }
                }
                finally
                {
                    if (employee != null)
                    {
                        if (Marshal.IsComObject(employee)) Marshal.FinalReleaseComObject(employee);
                    }

                    GC.Collect();
                }
            }
            catch (Exception exception)
            {
                var exceptionDispatchInfo = ExceptionDispatchInfo.Capture(exception);
                ServiceLocator.Current.GetInstance<ILogController>()
                    .LogMessage($"Unhandled exception (AddNewAbsenceRegistration): {exception}");
                exceptionDispatchInfo.Throw();
            }
        }

        /// <summary>
        /// Changes one existing absence line, found by its LineNum, then saves the employee.
        /// </summary>
        public void UpdateAbsenceRegistration(string jsonObject)
        {
            var absenceInformation = JsonConvert.DeserializeObject<AbsenceInformation>(jsonObject);
            try
            {
                VerifyConnection();

                EmployeesInfo employee = null;

                try
                {
                    employee = (EmployeesInfo)_company.GetBusinessObject(BoObjectTypes.oEmployeesInfo);

                    var employeeId = absenceInformation.EmployeeId;

                    if (employeeId == 0)
                    {
                        return;
                    }

                    employee.GetByKey(employeeId);

                    var ea = employee.AbsenceInfo;

                    // Stops on the line whose LineNum equals LineId, leaving it as the current
                    // line for the assignments below.
                    for (var i = 0; i < ea.Count; i++)
                    {
                        ea.SetCurrentLine(i);
                        if (ea.LineNum == absenceInformation.LineId)
                        {
                            break;
                        }
                    }

                    ea.EmployeeID = employeeId;

                    var from = absenceInformation.FromDate;
                    var to = absenceInformation.ToDate;

                    if (DateTime.Compare(to, from) < 0)
                    {
                        return;
                    }

                    ea.ToDate = to;
                    ea.FromDate = from;

                    var approvedBy = absenceInformation.ApprovedByEmpId;

                    // Unlike AddNewAbsenceRegistration, the approver and reason are assigned
                    // without checks, so the request's values replace the stored ones.
                    ea.ConfirmerNumber = approvedBy;

                    var reason = absenceInformation.Reason;

                    ea.Reason = reason;

                    var udfUpdateRequests = absenceInformation.UdfUpdateRequests;
                    if (udfUpdateRequests.Count > 0)
                    {
                        var fields = ea.UserFields.Fields;
                        new UdfController().UpdateUdfs(fields, udfUpdateRequests);
                    }

                    // Saves the whole employee; a nonzero result becomes a DiConnectionException
                    // with the DI error text.
                    var result = employee.Update();

                    if (result != 0)
                    {
                        throw new DiConnectionException(_company.GetLastErrorDescription(), result.ToString());
                    }
                }
                finally
                {
                    if (employee != null)
                    {
                        if (Marshal.IsComObject(employee)) Marshal.FinalReleaseComObject(employee);
                    }

                    GC.Collect();
                }
            }
            catch (Exception exception)
            {
                var exceptionDispatchInfo = ExceptionDispatchInfo.Capture(exception);
                ServiceLocator.Current.GetInstance<ILogController>()
                    .LogMessage($"Unhandled exception (UpdateAbsenceRegistration): {exception}");
                exceptionDispatchInfo.Throw();
            }
        }

        #endregion

        /// <summary>
        /// Calls the DI AuthenticateUser with the configured user name and password, and caches a
        /// successful match.
        /// </summary>
        private AuthenticateUserResultsEnum AuthenticateUser()
        {
            var authenticationResult = _company.AuthenticateUser(_sapConnection.Username, _sapConnection.Password);
            if (authenticationResult == AuthenticateUserResultsEnum.aturUsernamePasswordMatch)
            {
                // Success is stored as true under the user name in the "Credentials" region, with
                // a five-minute sliding expiration. Failures are never cached.
                DiCacheController.Instance.Add(_sapConnection.Username, true,
                    new CacheItemPolicy() { SlidingExpiration = TimeSpan.FromMinutes(5) }, $"Credentials");
            }

            return authenticationResult;
        }

        #endregion
    }
}
