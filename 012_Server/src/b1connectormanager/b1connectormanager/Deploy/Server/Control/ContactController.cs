/*
 * Reads and writes business-partner contact persons for a caller identified by an API key. The
 * read methods resolve that key to a data layer and build SQL against the OCPR table of a named
 * database. They bind user values as parameters and map each returned row into transport objects,
 * turning the one-letter gender code into the Gender enum. Database names are not parameters; they
 * go inside square brackets after QuoteDatabaseName escapes them. Updates and inserts use no SQL
 * here: they resolve connection details for the target database and hand the contact object to the
 * DI API worker singleton.
 */
using System;
using System.Collections.Generic;
using Elderix.Utilities;
using Common.Model;
using Connector.Web.Shared.Model;
using SBO.DataAccess;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
    public class ContactController
    {
        /// <summary>
        /// Returns every active contact of one business partner, or null when the request's card
        /// code or database is null, empty or whitespace. A partner with no active contacts still
        /// yields a response, carrying an empty list.
        /// </summary>
        internal static ContactInformationResponse GetAllContactsFromBusinessPartner(string apiKey, BpContactsInformationRequest contactInformationRequest)
        {
            List<ContactInformation> contacts = new List<ContactInformation>();

            IDataLayerInstance dataLayerInstance = DatabaseFactoryController.GetDataLayer(apiKey);
            FactoryType factoryType = DatabaseFactoryController.GetFactoryType(apiKey);

            string bpCode = contactInformationRequest.ContactRequestInfo.CardCode;
            string database = contactInformationRequest.DataBase;

            // Both values are required: the card code filters the rows and the database name forms
            // the FROM clause.
            if (string.IsNullOrWhiteSpace(bpCode) || string.IsNullOrWhiteSpace(database))
            {
                return null;
            }

            SqlBuilder sql = new SqlBuilder();
            //If using SQL server we will force the query to be processed using the READ UNCOMMITTED transaction isolation level,
            //so it does not take shared read locks.
            if (factoryType == FactoryType.SqlServer)
            {
                sql.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            }
            sql.AppendFormat("SELECT ");
            sql.AppendFormat("T0.CardCode, ");
            sql.AppendFormat("T0.CntctCode,");
            sql.AppendFormat("T0.Gender,");
            sql.AppendFormat("T0.Title,");
            sql.AppendFormat("T0.Name,");
            sql.AppendFormat("T0.Position,");
            sql.AppendFormat("T0.Tel1,");
            sql.AppendFormat("T0.Cellolar,");
            sql.AppendFormat("T0.E_MailL, ");
            // The LinkedIn user field is aliased so the reader below can fetch it under the name
            // ContactPersonLinkedInId.
            sql.AppendFormat("T0.U_{0} AS ContactPersonLinkedInId", "BOY_F3_LINKEDIN");
            // A database name is part of the object name and cannot be bound as a parameter, so it
            // is escaped and wrapped in brackets instead.
            sql.AppendFormat("FROM [{0}].dbo.OCPR T0", QuoteDatabaseName(database));
            // The card code, by contrast, is bound through @CardCode, and the Active = 'Y' filter
            // keeps inactive contacts out of the list.
            sql.AppendFormat("WHERE T0.CardCode = @CardCode");
            sql.AppendFormat("AND T0.Active = 'Y'");

            DataLayerCommand query = new DataLayerCommand(sql.ToString());
            query.AddParameter("@CardCode", bpCode);

            using (IDataLayerReader dataLayerReader = dataLayerInstance.GetRecords(query))
            {
                foreach (IDataLayerReaderRow row in dataLayerReader.Rows)
                {
                    string rowCardCode = row.GetValueAsString("CardCode");
                    int contactCode = row.GetValueAsInteger("CntctCode");
                    string genderString = row.GetValueAsString("Gender");
                    // Gender is stored as a one-letter code: "M" maps to Male and "F" to Female.
                    // Anything else falls to Other, including null or a lowercase letter, because
                    // the switch is case-sensitive.
                    Gender gender = Gender.Other;
                    switch (genderString)
                    {
                        case "M":
                            gender = Gender.Male;
                            break;
                        case "F":
                            gender = Gender.Female;
                            break;
                        default:
                            gender = Gender.Other;
                            break;
                    }
                    string title = row.GetValueAsString("Title");
                    string name = row.GetValueAsString("Name");
                    string position = row.GetValueAsString("Position");
                    string phone1 = row.GetValueAsString("Tel1");
                    string mobile = row.GetValueAsString("Cellolar");
                    string email = row.GetValueAsString("E_MailL");
                    string linkedInId = row.GetValueAsString("ContactPersonLinkedInId");
                    // Each contact is stamped with the requested database name rather than a value
                    // read from the row.
                    ContactInformation contactInformation = new ContactInformation(rowCardCode, database, contactCode, gender, 
                        title, name, position, phone1, mobile, email, linkedInId);
                    contacts.Add(contactInformation);
                }
            }

            // The request's callback object is echoed into the response alongside the card code
            // and database.
            return new ContactInformationResponse(bpCode, database, contactInformationRequest.CallBackIdentificationObject, contacts);
        }

        /// <summary>
        /// Looks up a contact by exact e-mail address and returns its contact code and card code,
        /// or null when no row matches. Unlike the other queries it neither sets the isolation
        /// level nor filters on Active, so inactive contacts are found too. The result holds a
        /// single record, so when several contacts share an address only one of them comes back.
        /// </summary>
        internal static ContactDetails GetContactCodeAndBpCardCodeFromEmail(string apiKey, string database, string contactEmailAddress)
        {
            SqlBuilder sql = new SqlBuilder();
            sql.AppendFormat("SELECT ");
            sql.AppendFormat("T0.CardCode, ");
            sql.AppendFormat("T0.CntctCode");
            sql.AppendFormat("FROM [{0}].dbo.OCPR T0", QuoteDatabaseName(database));
            sql.AppendFormat("WHERE T0.E_MailL = @Email");

            IDataLayerInstance dataLayerInstance = DatabaseFactoryController.GetDataLayer(apiKey);
            DataLayerCommand query = new DataLayerCommand(sql.ToString());
            query.AddParameter("@Email", contactEmailAddress);

            using (IDataLayerRecord record = dataLayerInstance.GetRecord(query))
            {
                if (!record.HasRow)
                {
                    return null;
                }

                return new ContactDetails(record.GetValueAsInteger("CntctCode"), record.GetValueAsString("CardCode"));
            }
        }

        /// <summary>
        /// Loads one contact person by contact code, including all its user-defined fields, and
        /// returns null when no contact has that code. Active is returned as a flag here rather
        /// than used as a filter, so inactive contacts load as well.
        /// </summary>
        internal static ContactPersonResponse GetContactPersonDetails(string apiKey, ContactPersonRequest request)
        {
            IDataLayerInstance dataLayerInstance = DatabaseFactoryController.GetDataLayer(apiKey);
            FactoryType factoryType = DatabaseFactoryController.GetFactoryType(apiKey);

            ContactPersonTransportObject contactPersonTransportObject = new ContactPersonTransportObject();

            Dictionary<string, UdfValue> udfColumns = new Dictionary<string, UdfValue>();
            // udfColumns is passed in empty and is only read after the query, so its entries come
            // from this call. The call also returns the select-list fragment for the same fields
            // on alias T0.
            string udfSql = UdfController.GetUdfSqlForDbAndTable(dataLayerInstance, request.Database, "OCPR", udfColumns, false, "T0");

            SqlBuilder sql = new SqlBuilder();
            //If using SQL server we will force the query to be processed using the READ UNCOMMITTED transaction isolation level,
            //so it does not take shared read locks.
            if (factoryType == FactoryType.SqlServer)
            {
                sql.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            }
            sql.AppendFormat("SELECT");
            sql.AppendFormat("T0.CardCode               AS CardCode,");
            // The fragment sits between two comma-terminated select items, so it must itself
            // consist of complete select items, each followed by a comma.
            sql.AppendFormat(udfSql);
            sql.AppendFormat("T0.CntctCode              AS ContactCode,");
            sql.AppendFormat("T0.Gender                 AS Gender,");
            sql.AppendFormat("T0.Title                  AS Title,");
            sql.AppendFormat("T0.Position               AS Position,");
            sql.AppendFormat("T0.Name                   AS FullName,");
            // ISNULL turns missing name parts into empty strings, so FirstName, MiddleName and
            // LastName are never read as NULL.
            sql.AppendFormat("ISNULL(T0.FirstName,'')   AS FirstName,");
            sql.AppendFormat("ISNULL(T0.MiddleName,'')  AS MiddleName,");
            sql.AppendFormat("ISNULL(T0.LastName,'')    AS LastName,");
            sql.AppendFormat("T0.Address                AS Address,");
            sql.AppendFormat("T0.Tel1                   AS TelePhone1,");
            sql.AppendFormat("T0.Tel2                   AS TelePhone2,");
            sql.AppendFormat("T0.Cellolar               AS Mobile,     ");
            sql.AppendFormat("T0.Fax                    AS Fax,");
            sql.AppendFormat("T0.E_MailL                AS Email,");
            sql.AppendFormat("T0.Active                 AS Active,");
            sql.AppendFormat("T0.U_BOY_F3_LINKEDIN      AS LinkedinId");
            sql.AppendFormat("FROM [{0}].dbo.OCPR T0", QuoteDatabaseName(request.Database));
            sql.AppendFormat("WHERE T0.CntctCode = @ContactCode");

            DataLayerCommand contactPersonDetailsCommand = new DataLayerCommand(sql.ToString());
            contactPersonDetailsCommand.AddParameter("@ContactCode", request.ContactPersonRequestInfo.ContactCode);

            using (IDataLayerRecord dataLayerReader = dataLayerInstance.GetRecord(contactPersonDetailsCommand))
            {
                if (!dataLayerReader.HasRow)
                {
                    return null;
                }

                string cardCode = dataLayerReader.GetValueAsString("CardCode");
                int contactCode = dataLayerReader.GetValueAsInteger("ContactCode");
                string genderString = dataLayerReader.GetValueAsString("Gender");
                Gender gender = Gender.Other;
                switch (genderString)
                {
                    case "M":
                        gender = Gender.Male;
                        break;
                    case "F":
                        gender = Gender.Female;
                        break;
                    default:
                        gender = Gender.Other;
                        break;
                }
                string title = dataLayerReader.GetValueAsString("Title");
                string position = dataLayerReader.GetValueAsString("Position");
                string contactName = dataLayerReader.GetValueAsString("FullName");
                string firstName = dataLayerReader.GetValueAsString("FirstName");
                string middleName = dataLayerReader.GetValueAsString("MiddleName");
                string lastname = dataLayerReader.GetValueAsString("LastName");
                string address = dataLayerReader.GetValueAsString("Address");
                string phone1 = dataLayerReader.GetValueAsString("TelePhone1");
                string phone2 = dataLayerReader.GetValueAsString("TelePhone2");
                string mobile = dataLayerReader.GetValueAsString("Mobile");
                string fax = dataLayerReader.GetValueAsString("Fax");
                string email = dataLayerReader.GetValueAsString("Email");
                bool active = dataLayerReader.GetValueAsBoolean("Active");
                string linkedInId = dataLayerReader.GetValueAsString("LinkedinId");

                List<UdfValue> udfValues = new List<UdfValue>();
                foreach (KeyValuePair<string, UdfValue> udfColumn in udfColumns)
                {
                    // Each field is cloned so that the values read for this contact are set on a
                    // copy and the dictionary entry stays unchanged.
                    UdfValue selectedUdfValue = udfColumn.Value.Clone();
                    // A field is read by its alias with the U_ prefix. For a field aliased X, the
                    // value is in U_X and its related-table display text is in U_X_RELATEDVALUE,
                    // so the UDF fragment has to expose both names.
                    string columnName = "U_" + udfColumn.Value.Alias;
                    switch (udfColumn.Value.Type)
                    {
                        case UdfType.Alpha:
                        case UdfType.Text:
                            selectedUdfValue.ValueAsString = dataLayerReader.GetValueAsString(columnName);
                            break;
                        case UdfType.Integer:
                            selectedUdfValue.ValueAsInteger = dataLayerReader.GetValueAsInteger(columnName);
                            break;
                        case UdfType.Double:
                            selectedUdfValue.ValueAsDouble = dataLayerReader.GetValueAsDouble(columnName);
                            break;
                        case UdfType.DateTime:
                            selectedUdfValue.ValueAsDateTime = dataLayerReader.GetValueAsDateTime(columnName);
                            break;
                        default:
                            // A field type not handled above aborts the whole lookup with an
                            // exception instead of being skipped.
                            throw new ArgumentOutOfRangeException();
                    }
                    selectedUdfValue.RelatedTableDisplayValue = dataLayerReader.GetValueAsString(columnName + "_RELATEDVALUE");
                    udfValues.Add(selectedUdfValue);
                }

                contactPersonTransportObject.Database = request.Database;
                contactPersonTransportObject.UdfValues = udfValues;
                contactPersonTransportObject.CardCode = cardCode;
                contactPersonTransportObject.ContactCode = contactCode;
                contactPersonTransportObject.Gender = gender;
                contactPersonTransportObject.Title = title;
                contactPersonTransportObject.Position = position;
                contactPersonTransportObject.ContactName = contactName;
                contactPersonTransportObject.FirstName = firstName;
                contactPersonTransportObject.MiddleName = middleName;
                contactPersonTransportObject.LastName = lastname;
                contactPersonTransportObject.Address = address;
                contactPersonTransportObject.Phone1 = phone1;
                contactPersonTransportObject.Phone2 = phone2;
                contactPersonTransportObject.Mobile = mobile;
                contactPersonTransportObject.Fax = fax;
                contactPersonTransportObject.EmailAddress = email;
                contactPersonTransportObject.Active = active;
                contactPersonTransportObject.LinkedInId = linkedInId;
            }
            // The request's database and callback object are echoed back with the filled transport
            // object.
            return new ContactPersonResponse(request.Database, contactPersonTransportObject, request.CallBackIdentificationObject);
        }

        /// <summary>
        /// Writes an edited contact through the DI API worker, using connection details resolved
        /// from the header packet and the database named in the transport object. The response
        /// repeats that database and gives the contact code as text; errors from the worker are not
        /// caught here.
        /// </summary>
        internal static ContactUpdateResponse UpdateContact(HeaderPacket request, ContactUpdateRequest updateRequest)
        {
            SapConnectionInformation connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(request, updateRequest.ContactPersonTransportObject.Database);
            DiApiWorkerController.Instance.UpdateContactPerson(connectionInformation, updateRequest.ContactPersonTransportObject);
            return new ContactUpdateResponse(updateRequest.ContactPersonTransportObject.Database, updateRequest.ContactPersonTransportObject.ContactCode.ToString(), updateRequest.CallBackIdentificationObject);
        }

        /// <summary>
        /// Creates a contact through the DI API worker in the database named by the transport
        /// object. The response is built from an empty string, the business partner's card code and
        /// the callback object; no new contact code is read back here.
        /// </summary>
        internal static NewContactResponse NewContact(HeaderPacket request, NewContactRequest newRequest)
        {
            SapConnectionInformation connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(request, newRequest.ContactPersonTransportObject.Database);
            DiApiWorkerController.Instance.NewContactPerson(connectionInformation, newRequest.ContactPersonTransportObject);
            return new NewContactResponse(string.Empty, newRequest.ContactPersonTransportObject.CardCode, newRequest.CallBackIdentificationObject);
        }

        /// <summary>
        /// Escapes a database name for use inside square brackets by doubling each closing bracket,
        /// so "A]B" becomes "A]]B" and cannot end the bracketed identifier early. A null name stays
        /// null.
        /// </summary>
        private static string QuoteDatabaseName(string database)
        {
            return database == null ? null : database.Replace("]", "]]");
        }
    }
}
