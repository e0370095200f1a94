/*
 * Reads contact persons (table OCPR) of a company database through the API key's data layer, and
 * passes contact creation and updates on to the DI API worker. The read methods build a SqlBuilder
 * query, bind user values as parameters and wrap the database name in brackets after
 * EscapeIdentifier. They map each result row to a shared model object. The data layer and the
 * factory type are both looked up from the API key, and the factory type decides whether a
 * read-uncommitted prefix is added. The two write methods resolve connection details from the
 * header packet and the target database before calling the worker.
 */
using System;
using System.Collections.Generic;

using B1Connector.Interface.Model;

using B1Outlook.Server.Model;
using B1Outlook.Shared.Model.Request.Objects;
using B1Outlook.Shared.Model.Response.Objects;
using B1Outlook.Shared.Model.Shared;

using B1Connector.Shared.Control;

using Elderix.Utilities;

using Connector.Web.Shared.Model;

using SBO.DataAccess;


namespace B1Outlook.Server.Control
{
    /// <summary>
    /// Stateless: every member is static, and each call gets its own data layer, command and
    /// reader.
    /// </summary>
    public class ContactController
    {
        /// <summary>
        /// Lists the active contacts of one business partner. Returns null when the card code or
        /// the database name is blank; otherwise returns a response whose list is empty if no row
        /// matches.
        /// </summary>
        internal static ContactInformationResponse GetAllContactsFromBusinessPartner(string apiKey, BpContactsInformationRequest contactInformationRequest)
        {
            var contactInformation = new List<ContactInformation>();

            // Both lookups are keyed by the API key, so the data layer and the SQL dialect check
            // below always refer to the same subscription.
            DataLayerInstance dataInstance = DatabaseFactoryController.GetDataLayer(apiKey);
            FactoryType factoryType = DatabaseFactoryController.GetFactoryType(apiKey);

            string cardCode = contactInformationRequest.ContactRequestInfo.CardCode;
            string database = contactInformationRequest.DataBase;

            // This check runs after the data layer lookup, so an unknown API key can still fail
            // first even when the request is blank.
            if (string.IsNullOrWhiteSpace(cardCode) || string.IsNullOrWhiteSpace(database))
            {
                return null;
            }

            var builder = new SqlBuilder();

            // Only the SQL2008Server factory gets this prefix, which lets the read go ahead
            // without waiting on rows locked by open transactions, at the cost of possibly seeing
            // uncommitted data.
            if (factoryType == FactoryType.SQL2008Server)
            {
                builder.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            }

            builder.AppendFormat("SELECT ");
            builder.AppendFormat("T0.CardCode, ");
            builder.AppendFormat("T0.CntctCode,");
            builder.AppendFormat("T0.Gender,");
            builder.AppendFormat("T0.Title,");
            builder.AppendFormat("T0.Name,");
            builder.AppendFormat("T0.Position,");
            builder.AppendFormat("T0.Tel1,");
            builder.AppendFormat("T0.Cellolar,");
            builder.AppendFormat("T0.E_MailL, ");
            // Formats to T0.U_BOY_F3_LINKEDIN, aliased so the row reader below can fetch it by
            // ContactPersonLinkedInId.
            builder.AppendFormat("T0.U_{0} AS ContactPersonLinkedInId", "BOY_F3_LINKEDIN");
            // The database name cannot be a parameter because it is part of an identifier, so it
            // is bracket-quoted after EscapeIdentifier instead.
            builder.AppendFormat("FROM [{0}].dbo.OCPR T0", EscapeIdentifier(database));
            // The card code is bound as @CardCode below rather than written into the SQL text.
            builder.AppendFormat("WHERE T0.CardCode = @CardCode");
            // Contacts whose Active flag is anything other than 'Y' are left out.
            builder.AppendFormat("AND T0.Active = 'Y'");

            var command = new DataLayerCommand(builder.ToString());

            command.AddParameter("@CardCode", cardCode);

            // Disposing the reader at the end of the block releases it even if mapping a row
            // throws.
            using (IDataLayerReader reader = dataInstance.GetRecords(command))
            {
                foreach (IDataLayerReaderRow row in reader.Rows)
                {
                    string cardcode = row.GetValueAsString("CardCode");
                    int cntctCode = row.GetValueAsInteger("CntctCode");
                    string genderAsString = row.GetValueAsString("Gender");

                    // "M" maps to Male and "F" to Female; any other value, including null or an
                    // empty string, leaves Unknown because the switch has no default.
                    Gender gender = Gender.Unknown;

                    switch (genderAsString)
                    {
                        case "M":
                            gender = Gender.Male;
                            break;
                        case "F":
                            gender = Gender.Female;
                            break;
                    }

                    string title = row.GetValueAsString("Title");
                    string name = row.GetValueAsString("Name");
                    string position = row.GetValueAsString("Position");
                    string tel1 = row.GetValueAsString("Tel1");
                    string mobilePhone = row.GetValueAsString("Cellolar");
                    string email = row.GetValueAsString("E_MailL");
                    string contactPersonLinkedInId = row.GetValueAsString("ContactPersonLinkedInId");

                    var item = new ContactInformation(cardcode, database, cntctCode, gender, title, name, position, tel1, mobilePhone, email, contactPersonLinkedInId);

                    contactInformation.Add(item);
                }
            }

            // The response echoes the card code and database from the request and passes the
            // caller's callback object back unchanged.
            return new ContactInformationResponse(cardCode, database, contactInformationRequest.CallBackIdentificationObject, contactInformation);
        }

        internal static ContactDetails GetContactCodeAndBpCardCodeFromEmail(string apiKey, string database, string contactEmailAddress)
        {
            var builder = new SqlBuilder();
            builder.AppendFormat("SELECT ");

            builder.AppendFormat("T0.CardCode, ");
            builder.AppendFormat("T0.CntctCode");

            builder.AppendFormat("FROM [{0}].dbo.OCPR T0", EscapeIdentifier(database));
            builder.AppendFormat("WHERE T0.E_MailL = @Email");

            DataLayerInstance dataLayerInstance = DatabaseFactoryController.GetDataLayer(apiKey);
            var dataLayerCommand = new DataLayerCommand(builder.ToString());

            dataLayerCommand.AddParameter("@Email", contactEmailAddress);

            // GetRecord yields a single record, so only one contact's codes come back even if
            // several rows match.
            using (IDataLayerRecord utilizationMetadataRecord = dataLayerInstance.GetRecord(dataLayerCommand))
            {
                if (!utilizationMetadataRecord.HasRow)
                {
                    return null;
                }

                return new ContactDetails(utilizationMetadataRecord.GetValueAsInteger("CntctCode"),
                                          utilizationMetadataRecord.GetValueAsString("CardCode"));
            }
        }

        /// <summary>
        /// Loads one contact person by contact code, including its user-defined field values, and
        /// wraps it in a response. Returns null when no contact has that code.
        /// </summary>
        internal static ContactPersonResponse GetContactPersonDetails(string apiKey, ContactPersonRequest request)
        {
            DataLayerInstance dataInstance = DatabaseFactoryController.GetDataLayer(apiKey);
            FactoryType factoryType = DatabaseFactoryController.GetFactoryType(apiKey);

            var transportObject = new ContactPersonTransportObject();

            var udfValueRequest = new Dictionary<string, UdfValue>();

            // udfValueRequest starts empty and is read back in the loop below, which fetches one
            // U_-prefixed column for each entry it holds.
            string udfSqlString = UdfController.GetUdfSqlForDbAndTable(dataInstance, request.Database, "OCPR", udfValueRequest, includeRelatedValue: false, tableAlias: "T0");

            var builder = new SqlBuilder();

            if (factoryType == FactoryType.SQL2008Server)
            {
                builder.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            }

            builder.AppendFormat("SELECT");
            builder.AppendFormat("T0.CardCode               AS CardCode,");
            // The UDF columns go between CardCode and ContactCode in the select list; this works
            // because every column is read back by name, not by position.
            builder.AppendFormat(udfSqlString);
            builder.AppendFormat("T0.CntctCode              AS ContactCode,");
            builder.AppendFormat("T0.Gender                 AS Gender,");
            builder.AppendFormat("T0.Title                  AS Title,");
            builder.AppendFormat("T0.Position               AS Position,");
            builder.AppendFormat("T0.Name                   AS FullName,");
            // ISNULL turns missing name parts into empty strings, so the transport object gets ""
            // rather than null for these three fields.
            builder.AppendFormat("ISNULL(T0.FirstName,'')   AS FirstName,");
            builder.AppendFormat("ISNULL(T0.MiddleName,'')  AS MiddleName,");
            builder.AppendFormat("ISNULL(T0.LastName,'')    AS LastName,");
            builder.AppendFormat("T0.Address                AS Address,");
            builder.AppendFormat("T0.Tel1                   AS TelePhone1,");
            builder.AppendFormat("T0.Tel2                   AS TelePhone2,");
            builder.AppendFormat("T0.Cellolar               AS Mobile,     ");
            builder.AppendFormat("T0.Fax                    AS Fax,");
            builder.AppendFormat("T0.E_MailL                AS Email,");
            builder.AppendFormat("T0.Active                 AS Active,");
            builder.AppendFormat("T0.U_BOY_F3_LINKEDIN      AS LinkedinId");
            builder.AppendFormat("FROM [{0}].dbo.OCPR T0", EscapeIdentifier(request.Database));
            builder.AppendFormat("WHERE T0.CntctCode = @ContactCode");

            var command = new DataLayerCommand(builder.ToString());

            command.AddParameter("@ContactCode", request.ContactPersonRequestInfo.ContactCode);

            // The data instance, command and UDF SQL are all built before this point, so a missing
            // contact costs a full query before returning null.
            using (IDataLayerRecord record = dataInstance.GetRecord(command))
            {
                if (!record.HasRow)
                {
                    return null;
                }

                string cardcode = record.GetValueAsString("CardCode");
                int contactCode = record.GetValueAsInteger("ContactCode");
                string genderAsString = record.GetValueAsString("Gender");

                Gender gender = Gender.Unknown;

                switch (genderAsString)
                {
                    case "M":
                        gender = Gender.Male;
                        break;
                    case "F":
                        gender = Gender.Female;
                        break;
                }

                string title = record.GetValueAsString("Title");
                string position = record.GetValueAsString("Position");
                string fullname = record.GetValueAsString("FullName");
                string firstname = record.GetValueAsString("FirstName");
                string middlename = record.GetValueAsString("MiddleName");
                string lastname = record.GetValueAsString("LastName");
                string address = record.GetValueAsString("Address");
                string tel1 = record.GetValueAsString("TelePhone1");
                string tel2 = record.GetValueAsString("TelePhone2");
                string mobilePhone = record.GetValueAsString("Mobile");
                string fax = record.GetValueAsString("Fax");
                string email = record.GetValueAsString("Email");
                bool active = record.GetValueAsBoolean("Active");
                string contactPersonLinkedInId = record.GetValueAsString("LinkedinId");

                // Each UDF definition is cloned before its value is set, so the definitions in
                // udfValueRequest are not modified.
                var udfValues = new List<UdfValue>();

                foreach (var keyValuePair in udfValueRequest)
                {
                    UdfValue value = keyValuePair.Value.Clone();

                    string fieldName = "U_" + keyValuePair.Value.Alias;

                    // The UDF type picks the typed getter. Link and StringFiftyCharactersLong are
                    // both read as strings, and an unlisted type throws
                    // ArgumentOutOfRangeException, which aborts the whole request.
                    switch (keyValuePair.Value.Type)
                    {
                        case UdfType.Link:
                        case UdfType.StringFiftyCharactersLong:
                            value.ValueAsString = record.GetValueAsString(fieldName);
                            break;
                        case UdfType.Integer:
                            value.ValueAsInteger = record.GetValueAsInteger(fieldName);
                            break;
                        case UdfType.Double:
                            value.ValueAsDouble = record.GetValueAsDouble(fieldName);
                            break;
                        case UdfType.DateTime:
                            value.ValueAsDateTime = record.GetValueAsDateTime(fieldName);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    // The display value is read from the column named after the field plus
                    // "_RELATEDVALUE", e.g. U_Region_RELATEDVALUE for the alias Region.
                    value.RelatedTableDisplayValue = record.GetValueAsString(fieldName + "_RELATEDVALUE");

                    udfValues.Add(value);
                }

                transportObject.DataBase = request.Database;
                transportObject.UdfValues = udfValues;

                transportObject.CardCode = cardcode;
                transportObject.ContactCode = contactCode;
                transportObject.Gender = gender;
                transportObject.Title = title;
                transportObject.Position = position;
                transportObject.ContactName = fullname;
                transportObject.FirstName = firstname;
                transportObject.MiddleName = middlename;
                transportObject.LastName = lastname;
                transportObject.Address = address;
                transportObject.Phone1 = tel1;
                transportObject.Phone2 = tel2;
                transportObject.Mobile = mobilePhone;
                transportObject.Fax = fax;
                transportObject.EmailAddress = email;
                transportObject.Active = active;
                transportObject.LinkedInId = contactPersonLinkedInId;
            }
            // This point is reached only after a row was found, so the transport object returned
            // here is always filled.
            return new ContactPersonResponse(request.Database, transportObject, request.CallBackIdentificationObject);
        }

        /// <summary>
        /// Writes the edited contact through the DI API worker, using connection details resolved
        /// from the header packet for the transport object's database. Exceptions from the worker
        /// are not caught here.
        /// </summary>
        internal static ContactUpdateResponse UpdateContact(HeaderPacket request, ContactUpdateRequest updateRequest)
        {
            SapConnectionInformation sapCon = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(request, updateRequest.ContactPersonTransportObject.DataBase);
            DiApiWorkerController.Instance.UpdateContactPerson(sapCon, updateRequest.ContactPersonTransportObject);

            // The response reports the contact code as a string together with the database and the
            // caller's callback object.
            return new ContactUpdateResponse(updateRequest.ContactPersonTransportObject.DataBase, updateRequest.ContactPersonTransportObject.ContactCode.ToString(), updateRequest.CallBackIdentificationObject);
        }

        /// <summary>
        /// Creates a contact person through the DI API worker in the database named by the
        /// transport object. The response carries the business partner's card code and an empty
        /// first value.
        /// </summary>
        internal static NewContactResponse NewContact(HeaderPacket request, NewContactRequest newRequest)
        {
            SapConnectionInformation sapCon = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(request, newRequest.ContactPersonTransportObject.DataBase);
            DiApiWorkerController.Instance.NewContactPerson(sapCon, newRequest.ContactPersonTransportObject);

            return new NewContactResponse(string.Empty, newRequest.ContactPersonTransportObject.CardCode, newRequest.CallBackIdentificationObject);
        }

        /// <summary>
        /// Doubles every closing bracket so that the name stays inside the surrounding [ ] quoting;
        /// "a]b" becomes "a]]b" and null returns null.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            return name == null ? null : name.Replace("]", "]]");
        }
    }
}
