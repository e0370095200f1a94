/*
 * Wraps one SAPbobsCOM Company session and exposes operations that take JSON strings, deserialize
 * them into transport objects and write service calls, activities, opportunities, business
 * partners, contact persons, user-defined fields and employee absences into the company database.
 * The business-data operations and user-table creation first run VerifyConnection, which
 * reconnects through ConnectCompany when the shared _company field is null and throws if the
 * session still is not connected. Some operations hand _company to a controller built for that
 * call. The contact, link, field and absence methods instead drive the business-partner or
 * employee COM objects directly, call Update and turn a nonzero return code into an exception
 * carrying the last error description. Where a method obtains COM objects itself, it releases them
 * in finally blocks and then forces a garbage collection. Most public operations log an exception
 * before rethrowing it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using B1Connector.Di.Control.AutoNumberingControllers;
using B1Connector.Di.Control.SapBusinessObjectController;
using B1Connector.Interface.Interface;
using B1Connector.Interface.Model;
using B1Connector.Shared.Control;
using B1Outlook.Shared.Model.Request.Objects;
using B1Outlook.Shared.Model.Shared;
using Elderix.Logging;
using Newtonsoft.Json;
using SAPbobsCOM;
using ServiceCallTransportObject = B1Outlook.Shared.Model.Shared.ServiceCallTransportObject;

namespace B1Connector.Di.Control
{
    /// <summary>
    /// Holds one live Company session at a time in _company. Construction connects immediately, so
    /// a failed login surfaces as an exception from the constructor rather than on first use.
    /// SwitchToNewConnection replaces the settings and rebuilds the session in place.
    /// </summary>
    public class DiConnection : IDiConnection
    {
        /// <summary>
        /// Connection settings read by ConnectCompany on every connect, so replacing this field
        /// changes what the next reconnect logs in to.
        /// </summary>
        private ISapConnectionInformation _sapConnection;
        /// <summary>
        /// The shared COM session, where null means disconnected. ConnectCompany on failure and
        /// Close both release the COM object and set this back to null, and VerifyConnection relies
        /// on that null to decide whether to reconnect.
        /// </summary>
        private Company _company;

        public DiConnection(ISapConnectionInformation sapConnection)
        {
            LogController.CreateDefaultLog();
            // Only the database and user name go into this entry; the passwords carried in
            // sapConnection are not logged.
            Log.WriteDefaultLogEntry("DiConnection initialized for " + sapConnection.Database + " | " + sapConnection.Username);
            _sapConnection = sapConnection;
            
            // These handlers attach to the whole AppDomain rather than to this instance, so each
            // constructed DiConnection adds another subscription, and the domain's event list
            // keeps a reference to it.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            AppDomain.CurrentDomain.DomainUnload += CurrentDomain_DomainUnload;


            // Connects eagerly; a DiConnectionException or any COM error from the login propagates
            // out of the constructor.
            ConnectCompany();
        }

        /// <summary>
        /// Returns the settings currently in use. After SwitchToNewConnection these are the
        /// replacement settings, even when the reconnect that followed failed.
        /// </summary>
        public ISapConnectionInformation DiConnectionSettings
        {
            get { return _sapConnection; }
        }


        /// <summary>
        /// Ensures _company is non-null and connected before any COM call, reconnecting lazily
        /// after Close or a failed connect has left the field null. If neither holds, it throws.
        /// </summary>
        private void VerifyConnection()
        {
            if (_company == null)
            {
                ConnectCompany();
            }

            // This second check covers a session object that exists but is not connected. That
            // case is only reported and not reconnected, because reconnecting happens only when
            // the field is null.
            if (_company == null || !_company.Connected)
            {
                throw new Exception("Could not connect to the database");
            }
        }

        /// <summary>
        /// Order matters here. The new settings are stored first, Close releases the old session
        /// and nulls _company, and VerifyConnection then sees null and connects with the new
        /// settings. Calling VerifyConnection before Close would keep the old session, because it
        /// reconnects only on null.
        /// </summary>
        public void SwitchToNewConnection(ISapConnectionInformation connectionInformation)
        {
            try
            {
                _sapConnection = connectionInformation;
                Close();
            
                VerifyConnection();
            }
            catch (Exception exception)
            {
                Log.WriteDefaultLogEntry("Unhandled exception (SwitchToNewConnection): " + exception);
                throw;
            }
        }

        /// <summary>
        /// Builds a fresh Company from _sapConnection, logs in, and leaves _company either
        /// connected or null. The server type is cast straight from the settings value to
        /// BoDataServerTypes, so the setting must hold a value of that enum.
        /// </summary>
        private void ConnectCompany()
        {
            var returnCode = 0;
            string errorMessage;

            try
            {
                // Reached only while _company is null, from the constructor and from
                // VerifyConnection, so no existing session object is overwritten here.
                _company = new Company
                {
                    Server = _sapConnection.DatabaseServer,
                    LicenseServer = _sapConnection.LicenseServer,
                    DbServerType = (BoDataServerTypes) _sapConnection.DatabaseType,
                    CompanyDB = _sapConnection.Database
                };


                // With DatabaseTrustedSecurity set, the database login uses the Windows account.
                // Otherwise the database user name and password from the settings are passed. The
                // company user credentials below are set in both cases.
                if (_sapConnection.DatabaseTrustedSecurity)
                {
                    _company.UseTrusted = true;
                }
                else
                {
                    _company.UseTrusted = false;
                    _company.DbUserName = _sapConnection.SaUsername;
                    _company.DbPassword = _sapConnection.SaPassword;
                }

                _company.UserName = _sapConnection.Username;
                _company.Password = _sapConnection.Password;
                _company.language = BoSuppLangs.ln_English;

                // Connect returns 0 on success and an error code otherwise. The description is
                // read right away, while the Company object still exists, because the failure
                // branch below releases it.
                returnCode = _company.Connect();
                errorMessage = _company.GetLastErrorDescription();
            }
            catch (Exception exception)
            {
                Log.WriteDefaultLogEntry("Unhandled exception (ConnectCompany): " + exception);
                throw;
            }
            
            // A failed login reaches this point outside the try above, so it does not get the
            // unhandled-exception log entry. The try/finally performs the COM release and the
            // reset to null while the DiConnectionException leaves, so the next VerifyConnection
            // starts from scratch.
            if( returnCode != 0 )
            {
                try
                {
                    throw new DiConnectionException( errorMessage, returnCode ) ;
                }
                finally 
                {
                    // FinalReleaseComObject drops all reference counts on the runtime callable
                    // wrapper, so the object must not be touched afterwards; nulling the field
                    // right after enforces that.
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(_company);
                    _company = null;
                }
            }
        }

        private void CurrentDomain_DomainUnload(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Passes details of an exception that reached the AppDomain unhandled to
        /// EventViewerController. innerEx is declared outside the try so the fallback log entry can
        /// include whatever text was already built.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            var innerEx = String.Empty;
            
            try
            {
                // ExceptionObject is typed object, so this cast throws when something other than
                // an Exception was thrown. That case lands in the catch below with innerEx still
                // empty.
                var ex = (Exception)args.ExceptionObject;
                innerEx = "CurrentDomain_UnhandledException caught: " + ex + "Runtime terminating:" +
                          args.IsTerminating;
                
                EventViewerController.WriteToEventViewer(innerEx);
            }
            catch (Exception exception)
            {
                // innerEx holds the full message when the event-viewer write failed, and is empty
                // when the cast failed.
                Log.WriteDefaultLogEntry("Unhandled exception (CurrentDomain_UnhandledException): " + exception +  " Inner: " + innerEx);
                throw;
            }
        }

        /// <summary>
        /// Disconnects the DI API conection
        /// </summary>
        public void Close()
        {
            // Repeated calls do nothing once _company is null.
            try
            {
                if( _company != null)
                {
                    // Any exception from Connected or Disconnect is discarded, so the finally
                    // below releases the COM object and clears the field on every path. The outer
                    // catch therefore sees only failures from the release itself.
                    try
                    {
                        if (_company.Connected)
                        {
                            _company.Disconnect();
                        }
                    }
                    catch{}
                    finally
                    {
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(_company);
                        _company = null;
                    }
                }
            }
            catch (Exception exception)
            {
                Log.WriteDefaultLogEntry("Unhandled exception (Close): " + exception);
                throw;
            }
           

        }

        /// <summary>
        ///  Created a new service call
        /// </summary>
        /// <param name="jsonObject"></param>
        /// <returns>The SAP ID of the created object</returns>
        public string CreateNewServiceCall(string jsonObject)
        {
            // Deserialization runs outside the try, so malformed JSON throws to the caller without
            // the log entry below. The payload is a NewServiceCallRequest wrapper, and only its
            // ServiceCallTransportObject is passed on.
            var transportObject = JsonConvert.DeserializeObject<NewServiceCallRequest>(jsonObject).ServiceCallTransportObject;
            
            try
            {
                VerifyConnection();
                // A new controller wraps the current _company on each call, so it works against
                // the session VerifyConnection has just checked.
                return new ServiceCallController(_company).CreateNewServiceCall(transportObject);
            }
            catch (Exception exception)
            {
                Log.WriteDefaultLogEntry("Unhandled exception (CreateNewServiceCall): " + exception);
                throw;
            }
        }

        public void UpdateServiceCall(string jsonObject)
        {
            // Unlike CreateNewServiceCall, this expects the bare ServiceCallTransportObject
            // without a request wrapper, so the two payloads are shaped differently.
            var transportObject = JsonConvert.DeserializeObject<ServiceCallTransportObject>(jsonObject) ;

            try
            {
                VerifyConnection();
                new ServiceCallController(_company).UpdateServiceCall(transportObject);
            }
            catch (Exception exception)
            {
                Log.WriteDefaultLogEntry("Unhandled exception (UpdateServiceCall): " + exception);
                throw;
            }
        }

        /// <summary>
        /// Creates a new activity on the Database
        /// </summary>
        /// <param name="jsonObject"></param>
        /// <returns>The SAP ID of the created activity</returns>
        public string CreateActivity(string jsonObject)
        {
            // Both activity methods deserialize the bare ActivityTransportObject and pass it to a
            // new ActivityController bound to the current session.
            var transportObject = JsonConvert.DeserializeObject<ActivityTransportObject>(jsonObject);
            try
            {
                VerifyConnection();
                return new ActivityController(_company).Create(transportObject);
            }
            catch (Exception exception)
            {
                Log.WriteDefaultLogEntry("Unhandled exception (CreateActivity): " + exception);
                throw;
            }
        }
        
        /// <summary>
        /// Updates the specified activity
        /// </summary>
        /// <param name="jsonObject"></param>
        public void UpdateActivity(string jsonObject)
        {
            var transportObject = JsonConvert.DeserializeObject<ActivityTransportObject>(jsonObject);
            try
            {
                VerifyConnection();
                new ActivityController(_company).Update(transportObject);
            }
            catch (Exception exception)
            {
                Log.WriteDefaultLogEntry("Unhandled exception (UpdateActivity): " + exception);
                throw;
            }
        }

        public string UpdateSalesOpportunity(string jsonObject)
        {
            // Both opportunity methods take a HandleSalesOpportunityRequest wrapper and pass on
            // its SalesOpportunityTransportObject; only the controller method called differs.
            var transportObject = JsonConvert.DeserializeObject<HandleSalesOpportunityRequest>(jsonObject).SalesOpportunityTransportObject; 
            try
            {
                VerifyConnection();
                return new OpportunityController(_company).UpdateOpportunity(transportObject);
            }
            catch (Exception exception)
            {
                Log.WriteDefaultLogEntry("Unhandled exception (UpdateSalesOpportunity): " + exception);
                throw;
            }
        }

        public string CreateNewSalesOpportunity(string jsonObject)
        {
            var transportObject = JsonConvert.DeserializeObject<HandleSalesOpportunityRequest>(jsonObject).SalesOpportunityTransportObject;

            try
            {
                VerifyConnection();
                return new OpportunityController(_company).CreateOpportunity(transportObject);
            }
            catch (Exception exception)
            {
                Log.WriteDefaultLogEntry("Unhandled exception (CreateNewSalesOpportunity): " + exception);
                throw;
            }
        }

        public string AddBusinessPartner(string jsonObject)
        {
            // The payload is the bare BusinessPartnerTransportObject. The method returns whatever
            // CreateBusinessPartner returns, and its log entry is labeled NewBusinessPartner.
            var request = JsonConvert.DeserializeObject<BusinessPartnerTransportObject>(jsonObject);
            try
            {
                VerifyConnection();
                return new BusinessPartnerController(_company).CreateBusinessPartner(request);
            }
            catch (Exception exception)
            {
                Log.WriteDefaultLogEntry("Unhandled exception (NewBusinessPartner): " + exception);
                throw;
            }
        }

        public void UpdateBusinessPartner(string jsonObject)
        {
            var transportObject = JsonConvert.DeserializeObject<BusinessPartnerTransportObject>(jsonObject);
            try
            {
                VerifyConnection();
                new BusinessPartnerController(_company).UpdateBusinessPartner(transportObject);
            }
            catch (Exception exception)
            {
                Log.WriteDefaultLogEntry("Unhandled exception (UpdateBusinessPartner): " + exception);
                throw;
            }
        }

        /// <summary>
        /// Adds a contact person to an existing business partner by editing the partner's
        /// ContactEmployees collection and saving the whole partner with Update. The value returned
        /// is the key GetNewObjectKey reports after that save.
        /// </summary>
        public string AddContact(string jsonObject)
        {
            var transportObject = JsonConvert.DeserializeObject<ContactPersonTransportObject>(jsonObject);
            try
            {
                VerifyConnection();
                BusinessPartners businessPartner = null;

                try
                {
                    // The COM object is tracked in businessPartner from this point, so the outer
                    // finally can release it even if a later step throws.
                    businessPartner = (BusinessPartners)(_company.GetBusinessObject(BoObjectTypes.oBusinessPartners));
                    businessPartner.GetByKey(transportObject.CardCode);
                    ContactEmployees contactPersons = businessPartner.ContactEmployees;

                    try
                    {
                        // Decides whether to reuse the current line or append one. For example,
                        // Count 1 with a blank Name reuses that line, while Count 1 with Name
                        // "Sales", or any Count of 2 or more, calls Add, which appends a line and
                        // makes it current. Count 0 writes into the current line without calling
                        // Add.
                        if (contactPersons.Count > 1 || (contactPersons.Count == 1 && !string.IsNullOrWhiteSpace(contactPersons.Name)))
                        {
                            contactPersons.Add();
                        }

                        contactPersons.Name = transportObject.ContactName;
                        contactPersons.FirstName = transportObject.FirstName;
                        contactPersons.MiddleName = transportObject.MiddleName;
                        contactPersons.LastName = transportObject.LastName;
                        contactPersons.Title = transportObject.Title;
                        contactPersons.Position = transportObject.Position;
                        contactPersons.Phone1 = transportObject.Phone1;
                        contactPersons.Phone2 = transportObject.Phone2;
                        contactPersons.MobilePhone = transportObject.Mobile;
                        contactPersons.Fax = transportObject.Fax;

                        // A Gender value outside these three cases leaves the line's gender
                        // unchanged.
                        switch (transportObject.Gender)
                        {
                            case Gender.Neuter:
                                contactPersons.Gender = BoGenderTypes.gt_Undefined;
                                break;
                            case Gender.Male:
                                contactPersons.Gender = BoGenderTypes.gt_Male;
                                break;
                            case Gender.Female:
                                contactPersons.Gender = BoGenderTypes.gt_Female;
                                break;
                        }
                        

                        contactPersons.E_Mail = transportObject.EmailAddress;
                        contactPersons.Address = transportObject.Address;

                        // Count is read directly, so UdfUpdateRequests must not be null; an empty
                        // list skips the user-field update.
                        var udfUpdateRequests = transportObject.UdfUpdateRequests;
                        if (udfUpdateRequests.Count > 0)
                        {
                            var fields = contactPersons.UserFields.Fields;
                            new UdfController().UpdateUdfs(fields, udfUpdateRequests);
                        }

                        // The save goes through the business partner, not the contact collection.
                        // A nonzero return code becomes an exception carrying the last error
                        // description, and no key is returned.
                        var returnCode = businessPartner.Update();
                        if (returnCode != 0)
                        {
                            throw new Exception(_company.GetLastErrorDescription());
                        }

                        // GetNewObjectKey is read on the same session immediately after the
                        // successful Update.
                        return _company.GetNewObjectKey();
                    }
                    finally
                    {
                        // contactPersons comes from businessPartner and is released first, inside
                        // the outer try, so both wrappers are freed even when Update throws.
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(contactPersons);
                    }
                }
                finally
                {
                    if (businessPartner != null)
                    {
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(businessPartner);
                    }

                    // Forces a collection on every path, after the explicit releases, so the
                    // remaining runtime wrappers created during the call, such as the UserFields
                    // objects, can be collected.
                    GC.Collect();
                }
            }
            catch (Exception exception)
            {
                Log.WriteDefaultLogEntry("Unhandled exception (UpdateContactPerson): " + exception);
                throw;
            }
        }

        /// <summary>
        /// Updates one existing contact, located by InternalCode, and saves the partner. Nothing is
        /// returned, and a missing contact raises an error instead of inserting one.
        /// </summary>
        public void UpdateContactPerson(string jsonObject)
        {
            var transportObject = JsonConvert.DeserializeObject<ContactPersonTransportObject>(jsonObject);

            try
            {
                VerifyConnection();
                BusinessPartners businessPartner = null;

                try
                {
                    businessPartner = (BusinessPartners)(_company.GetBusinessObject(BoObjectTypes.oBusinessPartners));
                    businessPartner.GetByKey(transportObject.CardCode);
                    var contactPerson = businessPartner.ContactEmployees;

                    try
                    {
                        bool found = false;

                        // Linear scan in which SetCurrentLine moves the collection's cursor, so
                        // after the break the assignments below address the matched line. For
                        // example, contacts with InternalCode 10, 11 and 12 and a ContactCode of
                        // 11 stop at index 1.
                        for (int i = 0; i < contactPerson.Count; i++)
                        {
                            contactPerson.SetCurrentLine(i);

                            if (contactPerson.InternalCode == transportObject.ContactCode)
                            {
                                found = true;
                                break;
                            }
                        }

                        if (found)
                        {
                            contactPerson.Name = transportObject.ContactName;
                            contactPerson.FirstName = transportObject.FirstName;
                            contactPerson.MiddleName = transportObject.MiddleName;
                            contactPerson.LastName = transportObject.LastName;
                            contactPerson.Title = transportObject.Title;
                            contactPerson.Position = transportObject.Position;
                            contactPerson.E_Mail = transportObject.EmailAddress;
                            contactPerson.Phone1 = transportObject.Phone1;
                            contactPerson.Phone2 = transportObject.Phone2;
                            contactPerson.MobilePhone = transportObject.Mobile;
                            contactPerson.Fax = transportObject.Fax;
                            
                            switch (transportObject.Gender)
                            {
                                case Gender.Neuter:
                                    contactPerson.Gender = BoGenderTypes.gt_Undefined;
                                    break;
                                case Gender.Male:
                                    contactPerson.Gender = BoGenderTypes.gt_Male;
                                    break;
                                case Gender.Female:
                                    contactPerson.Gender = BoGenderTypes.gt_Female;
                                    break;
                            }

                            contactPerson.E_Mail = transportObject.EmailAddress;
                            contactPerson.Address = transportObject.Address;

                            var udfUpdateRequests = transportObject.UdfUpdateRequests;
                            if (udfUpdateRequests.Count > 0)
                            {
                                var fields = contactPerson.UserFields.Fields;
                                new UdfController().UpdateUdfs(fields, udfUpdateRequests);
                            }

                            // Reached only when a match was found. The partner is saved, and a
                            // nonzero code throws with the SAP error text.
                            var returnCode = businessPartner.Update();
                            if (returnCode != 0)
                            {
                                throw new Exception(_company.GetLastErrorDescription());
                            }
                        }
                        else
                        {
                            // Thrown inside the try/finally chain, so the contact collection and
                            // the partner are still released and the catch below logs the message.
                            throw new Exception("Could not find contact with id: " + transportObject.ContactCode);
                        }
                    }
                    finally
                    {
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(contactPerson);
                    }
                }
                finally
                {
                    if (businessPartner != null)
                    {
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(businessPartner);
                    }

                    GC.Collect();
                }
            }
            catch (Exception exception)
            {
                Log.WriteDefaultLogEntry("Unhandled exception (UpdateContactPerson): " + exception);
                throw;
            }
        }

        /// <summary>
        /// Creates or updates a contact on a partner by matching on the contact Name rather than on
        /// a code, and applies only the optional request fields that are non-empty.
        /// </summary>
        public void CreateLink(string jsonObject)
        {
            var request = JsonConvert.DeserializeObject<BpLinkRequest>(jsonObject);

            try
            {
                VerifyConnection();
                BusinessPartners businessPartner = null;

                try
                {
                    businessPartner = (BusinessPartners)(_company.GetBusinessObject(BoObjectTypes.oBusinessPartners));
                    businessPartner.GetByKey(request.CardCode);

                    var contact = businessPartner.ContactEmployees;

                    try
                    {
                        // An empty Name on the current line is treated as an unused slot and
                        // filled directly. Otherwise the lines are searched by Name: a match is
                        // overwritten in place, and no match appends a new line. For example, with
                        // lines "Anna" and "Ben", a request for "Ben" stops at index 1 and a
                        // request for "Cara" calls Add.
                        if (!string.IsNullOrEmpty(contact.Name))
                        {
                            bool found = false;

                            for (var i = 0; i < contact.Count; i++)
                            {
                                contact.SetCurrentLine(i);

                                if (contact.Name == request.Name)
                                {
                                    found = true;
                                    break;
                                }
                            }

                            if (!found)
                            {
                                contact.Add();
                            }
                        }

                        // Written in every case; on a matched line it rewrites the same name.
                        contact.Name = request.Name;
                        
                        // Null or empty optional fields leave the line's existing value, so this
                        // path never clears Title, Position, Phone1, MobilePhone or E_Mail.
                        if (!String.IsNullOrEmpty(request.Salutation))
                        {
                            contact.Title = request.Salutation;
                        }

                        if (!String.IsNullOrEmpty(request.Role))
                        {
                            contact.Position = request.Role;
                        }

                        // Gender is always written. The request already carries a SAPbobsCOM
                        // BoGenderTypes value, unlike the contact methods above, which map from
                        // their own Gender enum.
                        contact.Gender = request.Gender;

                        if (!String.IsNullOrEmpty(request.Phone1))
                        {
                            contact.Phone1 = request.Phone1;
                        }

                        if (!String.IsNullOrEmpty(request.Mobile))
                        {
                            contact.MobilePhone = request.Mobile;
                        }
                        
                        if (!String.IsNullOrEmpty(request.Email))
                        {
                            contact.E_Mail = request.Email;
                        }

                        // The partner is saved once for either the new or the overwritten line; a
                        // nonzero code throws with SAP's description.
                        var returnCode = businessPartner.Update();
                        if (returnCode != 0)
                        {
                            throw new Exception(_company.GetLastErrorDescription());
                        }
                    }
                    finally
                    {
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(contact);
                    }
                }
                finally
                {
                    if (businessPartner != null)
                    {
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(businessPartner);
                    }

                    GC.Collect();
                }
            }
            catch (Exception exception)
            {
                Log.WriteDefaultLogEntry("Unhandled exception (CreateLink): " + exception);
                throw;
            }
        }
        
        /// <summary>
        /// Writes a single user-defined field, either on the business partner itself or on one of
        /// its contact persons, and then saves the partner.
        /// </summary>
        public void UpdateUdf(string jsonObject)
        {
            var request = JsonConvert.DeserializeObject<UdfUpdateRequest>(jsonObject);

            try
            {
                VerifyConnection();
                BusinessPartners businessPartner = null;

                try
                {
                    businessPartner = (BusinessPartners) (_company.GetBusinessObject(BoObjectTypes.oBusinessPartners));
                    businessPartner.GetByKey(request.CardCode);
                    Fields fields = null;

                    // A ContactPersonCode of 0 selects the partner's own user fields; any other
                    // value selects the contact whose InternalCode matches.
                    if (request.ContactPersonCode == 0)
                    {
                        fields = businessPartner.UserFields.Fields;
                    }
                    else
                    {
                        // If no contact matches, fields stays null and the method ends without
                        // saving and without an error.
                        var contactPerson = businessPartner.ContactEmployees;

                        for (int i = 0; i < contactPerson.Count; i++)
                        {
                            contactPerson.SetCurrentLine(i);

                            if (contactPerson.InternalCode == request.ContactPersonCode)
                            {
                                fields = contactPerson.UserFields.Fields;
                                break;
                            }
                        }
                    }

                    if (fields != null)
                    {
                        var alias = request.Alias;

                        // Accepts the alias with or without the U_ prefix. For example, "Region"
                        // and "U_Region" both address U_Region.
                        if (!alias.StartsWith("U_"))
                        {
                            alias = "U_" + alias;
                        }

                        switch (request.Type)
                        {
                            case UdfType.String:
                            case UdfType.AlphaNumeric:
                                // request.Value is an object, so string-like fields are written
                                // through ToString.
                                fields.Item(alias).Value = request.Value.ToString();
                                break;
                            case UdfType.Integer:
                                // Parses with the invariant culture and writes the result back as
                                // an invariant string. For example, "42" or 42L becomes "42". A
                                // non-numeric string throws FormatException, and a value beyond
                                // the Int32 range throws OverflowException; both are logged below.
                                fields.Item(alias).Value = Convert.ToInt32(request.Value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                                break;
                            case UdfType.Float:
                                // Invariant formatting keeps a dot as the decimal separator
                                // whatever the machine culture. For example, "3.5" is stored as
                                // "3.5" even where the local culture uses a comma.
                                fields.Item(alias).Value = Convert.ToDouble(request.Value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                                break;
                            case UdfType.DateTime:
                                // Assigns a DateTime object rather than a string; string input is
                                // parsed with invariant-culture date rules.
                                fields.Item(alias).Value = Convert.ToDateTime(request.Value, CultureInfo.InvariantCulture);
                                break;
                            default:
                                // Any other UdfType throws before Update, so nothing is saved.
                                throw new ArgumentOutOfRangeException();
                        }

                        var returnCode = businessPartner.Update();
                        if (returnCode != 0)
                        {
                            throw new Exception(_company.GetLastErrorDescription());
                        }
                    }
                }
                finally
                {
                    if (businessPartner != null)
                    {
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(businessPartner);
                    }

                    GC.Collect();
                }
            }
            catch (Exception exception)
            {
                Log.WriteDefaultLogEntry("Unhandled exception (UpdateBusinessPartnerUdf): " + exception);
                throw;
            }
        }


        /// <summary>
        /// Creates a user table through UserTablesMD. This program's TableType values map one to
        /// one onto BoUTBTableType, with Normal becoming bott_NoObject.
        /// </summary>
        public void UserDefinedTablesAdd(string tableName, string tableDescription, TableType tableType)
        {
            try
            {
                VerifyConnection();
                UserTablesMD userTablesMd = null;

                try
                {
                    userTablesMd = (UserTablesMD) (_company.GetBusinessObject(BoObjectTypes.oUserTables));
                    userTablesMd.TableName = tableName;
                    userTablesMd.TableDescription = tableDescription;
                    switch (tableType)
                    {
                        case TableType.BoUTBTable_Normal:
                            userTablesMd.TableType = BoUTBTableType.bott_NoObject;
                            break;

                        case TableType.BoUTBTable_MasterData:
                            userTablesMd.TableType = BoUTBTableType.bott_MasterData;
                            break;

                        case TableType.BoUTBTable_MasterDataLines:
                            userTablesMd.TableType = BoUTBTableType.bott_MasterDataLines;
                            break;

                        case TableType.BoUTBTable_Document:
                            userTablesMd.TableType = BoUTBTableType.bott_Document;
                            break;

                        case TableType.BoUTBTable_DocumentLines:
                            userTablesMd.TableType = BoUTBTableType.bott_DocumentLines;
                            break;

                        default:
                            throw new ArgumentOutOfRangeException("tableType");
                    }

                    // On a nonzero code, MetadataExecption carries SAP's description, the code and
                    // a "name - description" label. For example, table "MYTAB" described as
                    // "Colors" yields "MYTAB - Colors".
                    var returnCode = userTablesMd.Add();
                    if (returnCode != 0)
                    {
                        throw new MetadataExecption(_company.GetLastErrorDescription(), returnCode, tableName + " - " + tableDescription);
                    }
                }
                finally
                {
                    // Released on success and failure alike, followed by a forced collection, as
                    // with the business objects above.
                    if (userTablesMd != null)
                    {
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(userTablesMd);
                    }

                    GC.Collect();
                }
            }
            catch (Exception exception)
            {
                Log.WriteDefaultLogEntry("Unhandled exception (UserDefinedTablesAdd): " + exception);
                throw;
            }
        }

        /// <summary>
        /// Creates a user-defined field. It copies the plain settings onto UserFieldsMD, maps this
        /// program's type and subtype enums to SAPbobsCOM values, lets SetType validate and assign
        /// the pair, and then calls Add. _company is used directly here, so a connected session
        /// must already exist when this is called.
        /// </summary>
        public void UserDefinedFieldsAdd(string tableUid, string fieldUid, string description, int size, FieldTypes type, FieldSubTypes subType, string defaultValue, bool mandatory, string linkedTable)
        {
            try
            {
                UserFieldsMD userFieldMd = null;

                try
                {
                    userFieldMd = (UserFieldsMD) _company.GetBusinessObject(BoObjectTypes.oUserFields);
                    userFieldMd.TableName = tableUid;
                    userFieldMd.Name = fieldUid;
                    userFieldMd.Description = description;
                    userFieldMd.LinkedTable = linkedTable;
                    userFieldMd.DefaultValue = defaultValue;
                    userFieldMd.Mandatory = mandatory ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
                    // The same number is used for the stored size and the edit size.
                    userFieldMd.Size = size;
                    userFieldMd.EditSize = size;

                    BoFieldTypes fieldType;
                    // The type chosen here limits which subtypes SetType accepts. For example,
                    // NumericValue maps to db_Numeric, which allows only FieldSubTypes.None.
                    switch (type)
                    {
                        case FieldTypes.TextField:
                            fieldType = BoFieldTypes.db_Alpha;
                            break;

                        case FieldTypes.AlphaNumeric:
                            fieldType = BoFieldTypes.db_Memo;
                            break;

                        case FieldTypes.NumericValue:
                            fieldType = BoFieldTypes.db_Numeric;
                            break;

                        case FieldTypes.DateTime:
                            fieldType = BoFieldTypes.db_Date;
                            break;

                        case FieldTypes.Float:
                            fieldType = BoFieldTypes.db_Float;
                            break;

                        default:
                            throw new ArgumentOutOfRangeException("type");
                    }

                    BoFldSubTypes fieldSubType;
                    switch (subType)
                    {
                        case FieldSubTypes.None:
                            fieldSubType = BoFldSubTypes.st_None;
                            break;

                        case FieldSubTypes.CompanyService_ItemNumber:
                            fieldSubType = BoFldSubTypes.st_Address;
                            break;

                        case FieldSubTypes.CompanyService_Phone:
                            fieldSubType = BoFldSubTypes.st_Phone;
                            break;

                        case FieldSubTypes.CompanyService_Time:
                            fieldSubType = BoFldSubTypes.st_Time;
                            break;

                        case FieldSubTypes.Units_Of_Measure_Dimensions:
                            fieldSubType = BoFldSubTypes.st_Measurement;
                            break;

                        case FieldSubTypes.Currencies:
                            fieldSubType = BoFldSubTypes.st_Price;
                            break;

                        case FieldSubTypes.Interest_rate:
                            fieldSubType = BoFldSubTypes.st_Rate;
                            break;

                        case FieldSubTypes.Percent:
                            fieldSubType = BoFldSubTypes.st_Percentage;
                            break;

                        case FieldSubTypes.Quantities:
                            fieldSubType = BoFldSubTypes.st_Quantity;
                            break;

                        case FieldSubTypes.Sum_of_document_or_payment:
                            fieldSubType = BoFldSubTypes.st_Sum;
                            break;

                        case FieldSubTypes.Links_to_web_sites:
                            fieldSubType = BoFldSubTypes.st_Link;
                            break;

                        case FieldSubTypes.Image:
                            fieldSubType = BoFldSubTypes.st_Image;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException("subType");
                    }


                    // Must run before Add because it assigns both Type and SubType. For a rejected
                    // combination it throws MetadataExecption with code -1, and Add is never
                    // reached.
                    SetType(tableUid, fieldUid, userFieldMd, fieldType, fieldSubType);
                    
                    var returnCode = userFieldMd.Add();
                    if (returnCode != 0)
                    {
                        // The label puts the field first and the table second, for example "Color
                        // - MYTAB", which is the reverse of the order SetType uses.
                        throw new MetadataExecption(_company.GetLastErrorDescription(), returnCode, fieldUid + " - " + tableUid);
                    }
                }
                finally
                {
                    if (userFieldMd != null)
                    {
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(userFieldMd);
                    }

                    GC.Collect();
                }
            }
            catch (Exception exception)
            {
                Log.WriteDefaultLogEntry("Unhandled exception (UserDefinesFieldsAdd): " + exception);
                throw;
            }
        }

        /// <summary>
        /// Checks that the subtype is allowed for the field type, then assigns SubType and Type.
        /// Allowed pairs are Alpha with None, Address, Phone or Image; Date with None or Time;
        /// Float with Measurement, Percentage, Price, Quantity, Sum or Rate; Memo with None or
        /// Link; and Numeric with None only. For example, FieldTypes.Float with FieldSubTypes.None
        /// becomes db_Float with st_None and is rejected, so a float field needs one of the six
        /// listed subtypes.
        /// </summary>
        private static void SetType(string tableName, string uid, IUserFieldsMD ufMd, BoFieldTypes type, BoFldSubTypes subType)
        {
            // A type outside these five cases skips validation, and only Type is assigned.
            switch (type)
            {
                case BoFieldTypes.db_Alpha:
                    switch (subType)
                    {
                        case BoFldSubTypes.st_None:
                        case BoFldSubTypes.st_Address:
                        case BoFldSubTypes.st_Phone:
                        case BoFldSubTypes.st_Image: ufMd.SubType = subType;
                            break;
                        default: throw new MetadataExecption(
                              "Invalid type for field", -1, tableName + " - " + uid);
                    }

                    break;
                case BoFieldTypes.db_Date:
                    if (subType == BoFldSubTypes.st_None ||
                        subType == BoFldSubTypes.st_Time)
                    {
                        ufMd.SubType = subType;
                    }
                    else
                    {
                        throw new MetadataExecption(
                          "Invalid type for field", -1, tableName + " - " + uid);
                    }

                    break;
                case BoFieldTypes.db_Float:
                    if (
                      subType == BoFldSubTypes.st_Measurement ||
                      subType == BoFldSubTypes.st_Percentage ||
                      subType == BoFldSubTypes.st_Price ||
                      subType == BoFldSubTypes.st_Quantity ||
                      subType == BoFldSubTypes.st_Sum ||
                      subType == BoFldSubTypes.st_Rate)
                    {
                        ufMd.SubType = subType;
                    }
                    else
                    {
                        throw new MetadataExecption(
                          "Invalid type for field", -1, tableName + " - " + uid);
                    }

                    break;
                case BoFieldTypes.db_Memo:
                    if (subType == BoFldSubTypes.st_None ||
                      subType == BoFldSubTypes.st_Link)
                    {
                        ufMd.SubType = subType;
                    }
                    else
                    {
                        throw new MetadataExecption(
                          "Invalid type for field", -1, tableName + " - " + uid);
                    }

                    break;
                case BoFieldTypes.db_Numeric:
                    if (subType == BoFldSubTypes.st_None)
                    {
                        ufMd.SubType = subType;
                    }
                    else
                    {
                        throw new MetadataExecption(
                          "Invalid type for field", -1, tableName + " - " + uid);
                    }

                    break;
            }

            // Type is assigned only after the subtype check has passed, so a rejected pair leaves
            // the metadata object's Type untouched.
            ufMd.Type = type;
        }

        /// <summary>
        /// Builds the cache payload: the usable numbering series of three document types, their
        /// default series numbers and the database name, serialized to JSON.
        /// </summary>
        public string NumberingSeriesForBpTypeAsValidValues(string jsonObject)
        {
            var seriesList = new List<NumberingSeries>();
            
            // All three calls append to the same list, so it holds business-partner series first,
            // then consumer series, then stakeholder series, each tagged with its DocumentType.
            GetNumberingSeriesForDocumentType(seriesList, DocumentType.BusinessPartner);
            GetNumberingSeriesForDocumentType(seriesList, DocumentType.Consumers);
            GetNumberingSeriesForDocumentType(seriesList, DocumentType.Stakeholder);

            // Each default is a separate SeriesService request that is independent of the
            // permission filtering above, so a default can be a series that was left out of
            // seriesList.
            var defaultValues = new Dictionary<DocumentType, int>(){
                {DocumentType.BusinessPartner, GetDefaultNumberingSeries(DocumentType.BusinessPartner)},
                {DocumentType.Consumers, GetDefaultNumberingSeries(DocumentType.Consumers)},
                {DocumentType.Stakeholder, GetDefaultNumberingSeries(DocumentType.Stakeholder)}
            };

            // The payload is keyed by the database name from the current settings.
            var cacheObject = new NumberingSeriesCacheObject(_sapConnection.Database, defaultValues, seriesList);
            return JsonConvert.SerializeObject(cacheObject);
        }

        /// <summary>
        /// Asks SeriesService for the default series of one document type and returns its series
        /// number. BusinessPartner and Consumers share one document code and are distinguished by
        /// the document subtype string; Stakeholder uses its own code with no subtype. _company
        /// must already be connected.
        /// </summary>
        private int GetDefaultNumberingSeries(DocumentType documentType)
        {
            var service = GetSeriesService();
            var request = GetDocumentTypeParams(service);

            switch (documentType)
            {
                case DocumentType.BusinessPartner:
                case DocumentType.Consumers:
                    request.Document =  "2";
                    request.DocumentSubType = BusinessPartnerNumberingSeriesTypeController.GetStringValueFromType(documentType);
                    break;
                case DocumentType.Stakeholder:
                    request.Document = "191";
                    break;
            }

            // For a DocumentType outside the three cases, no document code is set before this
            // request.
            var seriesData = service.GetDefaultSeries(request);
            return seriesData.Series;
        }

        /// <summary>
        /// Appends to result the series of one document type that the current user may use. Manual
        /// series are always included; other series are included only when their group is absent
        /// from the user's not-allowed list. Exceptions are logged and rethrown, so a failure for
        /// one type aborts the whole NumberingSeriesForBpTypeAsValidValues call.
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
                    case DocumentType.Consumers:
                        request.Document = "2";
                        request.DocumentSubType = BusinessPartnerNumberingSeriesTypeController.GetStringValueFromType(documentType);
                        break;
                    case DocumentType.Stakeholder:
                        request.Document = "191";
                        break;
                }

                var seriesCollection = service.GetDocumentSeries(request);
                
                // The permission lookup goes through the SBObob bridge object of the same session
                // and uses the logged-in company user name.
                var userPermissionController = new UserPermissionController((SBObob)_company.GetBusinessObject(BoObjectTypes.BoBridge));
                var permissions = userPermissionController.GetUserPermissionsNoAllowed(_company.UserName);
                
                // For example, if series 10 is manual and series 11 belongs to a group in
                // permissions, 10 is added and 11 is skipped; a series 12 in an unlisted group is
                // added.
                for (int i = 0; i < seriesCollection.Count; i++)
                {
                    var series = new NumberingSeries
                    {
                        DocumentType = documentType
                    };
                    
                    var sapSeries = seriesCollection.Item(i);
                    series.SeriesNumber = sapSeries.Series;
                    series.SeriesName = sapSeries.Name;
                    
                    // Each series triggers one query through a data layer obtained from the same
                    // connection settings rather than through the COM session; the integer series
                    // number is appended to the SQL text.
                    if (DatabaseConnectionController.GetDataLayerInstance(_sapConnection).GetValueAsBoolean("SELECT IsManual FROM NNM1 WHERE Series = "
                            + sapSeries.Series))
                    {
                        series.IsManual = true;
                       result.Add(series);
                       // Manual series skip the permission check entirely.
                       continue;
                    }
                    
                    // Converts the group code to the string form used by the permission list
                    // before the Contains check.
                    var groupString =BoSeriesGroupEnumTypeController.GetStringValueFromType(sapSeries.GroupCode);
                    if (!permissions.Contains(groupString))
                    {
                        result.Add(series);
                    }
                }
            }
            catch (Exception exception)
            {
                Log.WriteDefaultLogEntry("Unhandled exception (GetNumberingSeriesForBpType): " + exception);
                throw;
            }
        }

        /// <summary>
        /// Fetches SeriesService from the current session's company service on each call; every
        /// caller then creates its own DocumentTypeParams from the returned instance.
        /// </summary>
        private SeriesService GetSeriesService()
        {
            return (SeriesService) _company.GetCompanyService().GetBusinessService(ServiceTypes.SeriesService); 
        }

        /// <summary>
        /// Each caller passes the params object back to the same service instance that created it.
        /// </summary>
        private DocumentTypeParams GetDocumentTypeParams(ISeriesService service)
        {
            return (DocumentTypeParams) service.GetDataInterface(SeriesServiceDataInterfaces.ssdiDocumentTypeParams);
        }

        /// <summary>
        /// Appends an absence line to an employee's AbsenceInfo and saves the employee. An
        /// EmployeeId of 0 or a ToDate earlier than FromDate ends the call silently instead of
        /// throwing.
        /// </summary>
        public void AddNewAbsenceRegistration(string jsonObject)
        {
            var absenceInfo = JsonConvert.DeserializeObject<AbsenceInformation>(jsonObject);

            try
            {
                VerifyConnection();
                
                EmployeesInfo employee = null;

                try
                {
                    employee = (EmployeesInfo)_company.GetBusinessObject(BoObjectTypes.oEmployeesInfo);
                    
                    var employeeId = absenceInfo.EmployeeId;
                    // Returns before GetByKey, but still passes through the finally, so the
                    // employee object is released and nothing is saved.
                    if (employeeId == 0)
                    {
                       return;
                    }

                    employee.GetByKey(employeeId);
                    var currentAbsences = employee.AbsenceInfo;
                    
                    // A new line is appended only when the current line's LineNum is above 0; with
                    // LineNum 0, the values below go into the current line.
                    if (currentAbsences.LineNum > 0)
                    {
                        currentAbsences.Add();
                    }
                    
                    currentAbsences.EmployeeID = employeeId;

                    var from = absenceInfo.FromDate;
                    var to = absenceInfo.ToDate;

                    // Don't allow illegal periods
                    if (DateTime.Compare(to, from) < 0)
                    {
                        // Equal dates pass, because Compare returns 0. A line appended above is
                        // left unsaved, because Update is never reached.
                        return;
                    }

                    currentAbsences.ToDate = to;
                    currentAbsences.FromDate = from;

                    var approverId = absenceInfo.ApprovedByEmpId;
                    // Zero means no approver, so ConfirmerNumber stays unset; Reason is likewise
                    // written only when it has non-whitespace text.
                    if (approverId != 0)
                    {
                        currentAbsences.ConfirmerNumber = approverId;
                    }

                    var reason = absenceInfo.Reason;
                    if (!String.IsNullOrWhiteSpace(reason))
                    {
                        currentAbsences.Reason = reason;
                    }

                    // Count is read directly, so UdfUpdateRequests must not be null; an empty list
                    // leaves the line's user fields alone.
                    var udfUpdateRequests = absenceInfo.UdfUpdateRequests;
                    if (udfUpdateRequests.Count > 0)
                    {
                        var fields = currentAbsences.UserFields.Fields;
                        new UdfController().UpdateUdfs(fields, udfUpdateRequests);
                    }

                    // Update saves the whole employee record, including the new absence line.
                    var returnCode = employee.Update();
                    if (returnCode != 0)
                    {
                        throw new Exception(_company.GetLastErrorDescription());
                    }
                }
                finally
                {
                    if (employee != null)
                    {
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(employee);
                    }

                    GC.Collect();
                }
            }
            catch (Exception exception)
            {
                Log.WriteDefaultLogEntry("Unhandled exception (AddNewAbsenceRegistration): " + exception);
                throw;
            }
        }

        /// <summary>
        /// Follows the same flow as AddNewAbsenceRegistration but overwrites the existing line
        /// whose LineNum equals LineId. A missing line throws, while an EmployeeId of 0 or an
        /// inverted period returns silently.
        /// </summary>
        public void UpdateAbsenceRegistration(string jsonObject)
        {
            var absenceInfo = JsonConvert.DeserializeObject<AbsenceInformation>(jsonObject);

            try
            {
                VerifyConnection();
                
                EmployeesInfo employee = null;

                try
                {
                    employee = (EmployeesInfo)_company.GetBusinessObject(BoObjectTypes.oEmployeesInfo);

                    var employeeId = absenceInfo.EmployeeId;
                    if (employeeId == 0)
                    {
                        return;
                    }

                    employee.GetByKey(employeeId);

                    var currentAbsences = employee.AbsenceInfo;
                    bool found = false;

                    // For example, with lines whose LineNum is 0, 1 and 2 and a LineId of 2, the
                    // cursor is left on index 2 for the assignments below.
                    for (int i = 0; i < currentAbsences.Count; i++)
                    {
                        currentAbsences.SetCurrentLine(i);

                        // This will exit loop upon found line
                        if(currentAbsences.LineNum == absenceInfo.LineId)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        throw new Exception("Could not find absence with line id: " + absenceInfo.LineId);
                    }

                    currentAbsences.EmployeeID = employeeId;

                    var from = absenceInfo.FromDate;
                    var to = absenceInfo.ToDate;

                    // Don't allow illegal periods
                    if (DateTime.Compare(to, from) < 0)
                    {
                        return;
                    }

                    currentAbsences.ToDate = to;
                    currentAbsences.FromDate = from;

                    var approverId = absenceInfo.ApprovedByEmpId;
                    // Unlike the add path, approver and reason are written unconditionally, so an
                    // ApprovedByEmpId of 0 or an empty Reason replaces the stored values.
                    currentAbsences.ConfirmerNumber = approverId;

                    var reason = absenceInfo.Reason;
                    currentAbsences.Reason = reason;

                    var udfUpdateRequests = absenceInfo.UdfUpdateRequests;
                    if (udfUpdateRequests.Count > 0)
                    {
                        var fields = currentAbsences.UserFields.Fields;
                        new UdfController().UpdateUdfs(fields, udfUpdateRequests);
                    }

                    var returnCode = employee.Update();
                    if (returnCode != 0)
                    {
                        throw new Exception(_company.GetLastErrorDescription());
                    }
                }
                finally
                {
                    if (employee != null)
                    {
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(employee);
                    }

                    GC.Collect();
                }
            }
            catch (Exception exception)
            {
                Log.WriteDefaultLogEntry("Unhandled exception (UpdateAbsenceRegistration): " + exception);
                throw;
            }
        }
    }
}
