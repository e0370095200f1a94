/*
 * Reads and writes business-partner contact persons stored in the OCPR table of a database named
 * by each request. The read methods build SQL text where values such as card code, email and
 * contact code are bound as parameters. The database name cannot be a parameter, so it is spliced
 * in as a bracketed identifier through EscapeIdentifier. Rows come back through data-layer records
 * that are disposed after mapping. The detailed lookup adds user-defined field columns, then maps
 * each one back by its alias. Add and Update do not touch SQL; they resolve connection information
 * and hand the transport object to DiApiWorkerController.
 */
using System;
using System.Collections.Generic;
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using SBO;
using SBO.DataAccess;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
	/// <summary>
	/// Implements both the get contract and the legacy add/update contract. Add and Update receive
	/// a general ISingleDatabaseRequest and cast it to the concrete request type they expect.
	/// </summary>
	public class ContactPersonController : IDataLegacyAddUpdateController<BpContactsInformationRequest, ContactInformationResponse>, IDataGetController<BpContactsInformationRequest, ContactInformationResponse>
    {
		/// <summary>
		/// Used by Get and by the email lookup; GetContactPersonDetails instead takes its own data
		/// layer from DatabaseFactoryController using the caller's API key.
		/// </summary>
		private readonly IDataLayerInstance _instance;
		private readonly SqlHelper _sqlHelper;
		private readonly UdfController _udfController;

        /// <summary>
        /// The SQL helper and the UDF controller are built over the same data-layer instance this
        /// controller keeps.
        /// </summary>
        public ContactPersonController(IDataLayerInstance instance)
        {
			_instance = instance;
			_sqlHelper = new SqlHelper(instance);
			_udfController = new UdfController(instance);
		}

        public ContactInformationResponse Get(HeaderPacket header, BpContactsInformationRequest request)
        {
            var contactInformationList = new List<ContactInformation>();
            var bpCardCode = request.CardCode;
            var database = request.DatabaseToWorkWith;

            // A blank card code or database yields null rather than a response with an empty list.
            if (string.IsNullOrWhiteSpace(bpCardCode) || string.IsNullOrWhiteSpace(database)) { return null; }

            var sql = _sqlHelper.InitializeSqlBuilder();
            sql.AppendFormat("SELECT ");
            sql.AppendFormat("T0.CardCode, ");
            sql.AppendFormat("T0.CntctCode,");
            sql.AppendFormat("T0.Gender,");
            sql.AppendFormat("T0.Title,");
            sql.AppendFormat("T0.Name,");
            sql.AppendFormat("T0.Position,");
            sql.AppendFormat("T0.Tel1,");
            sql.AppendFormat("T0.Cellolar,");
            sql.AppendFormat("T0.E_MailL ");
            // Values are bound as parameters, but a database name cannot be, so it is bracketed
            // and its closing brackets are escaped.
            sql.AppendFormat("FROM [{0}].dbo.OCPR T0", EscapeIdentifier(database)); 
            sql.AppendFormat("WHERE T0.CardCode = @CardCode"); 
            // Only contacts flagged active ('Y') are listed.
            sql.AppendFormat("AND T0.Active = 'Y'");

            var command = new DataLayerCommand(sql.ToString());
            command.AddParameter("@CardCode", bpCardCode);

            // Dispose the datalayer record after we are complete.
            using (var contactInformationResultSet = _instance.GetRecords(command, QueryParsingOptions.AssumeCommandIsDirectSQL))
                foreach (var contactData in contactInformationResultSet.Rows)
                {
                    var cardCode = contactData.GetValueAsString("CardCode");
                    var contactCode = contactData.GetValueAsInteger("CntctCode");
                    var gender = contactData.GetValueAsString("Gender");
                    // Gender codes map "M" to Male and "F" to Female; any other value, including
                    // empty, stays Unknown.
                    var actualGender = Gender.Unknown;
                    switch (gender)
                    {
                        case "M":
                            actualGender = Gender.Male;
                            break;
                        case "F":
                            actualGender = Gender.Female;
                            break;
                    }
                    var title = contactData.GetValueAsString("Title");
                    var contactName = contactData.GetValueAsString("Name");
                    var position = contactData.GetValueAsString("Position");
                    var phone1 = contactData.GetValueAsString("Tel1");
                    var mobile = contactData.GetValueAsString("Cellolar");
                    var email = contactData.GetValueAsString("E_MailL");

                    var contactInformation = new ContactInformation(
                        cardCode,
                        database,
                        contactCode,
                        actualGender,
                        title,
                        contactName,
                        position,
                        phone1,
                        mobile,
                        email);
                    contactInformationList.Add(contactInformation);

                }

            // The response echoes the requested card code and database; with no matching rows the
            // list is empty, not null.
            var contactInformationResponse = new ContactInformationResponse(bpCardCode, database, contactInformationList);

            return contactInformationResponse;
        }

	    /// <summary>
	    /// Reads a single record matching the email and returns null when no contact has that
	    /// address; otherwise it returns the contact code together with the owning card code.
	    /// </summary>
	    internal ContactDetails GetContactCodeAndBpCardCodeFromEmail(string database, string contactEmailAddress)
	    {
            var sql = _sqlHelper.InitializeSqlBuilder();
            sql.AppendFormat("SELECT ");
            sql.AppendFormat("T0.CardCode, ");
            sql.AppendFormat("T0.CntctCode");
            sql.AppendFormat("FROM [{0}].dbo.OCPR T0", EscapeIdentifier(database)); 
            sql.AppendFormat("WHERE T0.E_MailL = @Email"); 

            var command = new DataLayerCommand(sql.ToString());
            command.AddParameter("@Email", contactEmailAddress);

            using (var data = _instance.GetRecord(command, QueryParsingOptions.AssumeCommandIsDirectSQL))
            {
                if (!data.HasRow) { return null; }

                return new ContactDetails(
                    data.GetValueAsInteger("CntctCode"),
                    data.GetValueAsString("CardCode"));
            }
	    }


        /// <summary>
        /// The API key picks both the data layer and its factory type, so this lookup can run
        /// against a different backend than the one passed to the constructor.
        /// </summary>
        internal ContactPersonResponse GetContactPersonDetails(string apiKey, ContactPersonRequest request)
        {
            var instance = DatabaseFactoryController.GetDataLayer(apiKey);
            var factoryType = DatabaseFactoryController.GetFactoryType(apiKey);
            var dto = new ContactPersonTransportObject();
            var udfDictionary = new Dictionary<string, UdfValue>();

            // The UDF controller returns a select fragment for the table's user-defined fields
            // aliased on T0 and fills udfDictionary with their definitions; that dictionary drives
            // the value mapping after the query runs.
            var udfSql = _udfController.GetUdfSqlForDbAndTable(new UdfsRequest(request.DatabaseToWorkWith, "OCPR"), udfDictionary, false, "T0");

            var sql = new SqlBuilder();
            // The isolation-level statement is only added for non-HANA backends.
            if (factoryType != FactoryType.HANADatabase)
            {
                sql.AppendFormat(@"SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            }
            sql.AppendFormat(@"SELECT");
            sql.AppendFormat(@"T0.CardCode               AS CardCode,");
            // The UDF fragment is placed directly after the CardCode column.
            sql.AppendFormat(udfSql);
            sql.AppendFormat(@"T0.CntctCode              AS ContactCode,");
            sql.AppendFormat(@"T0.Gender                 AS Gender,");
            sql.AppendFormat(@"T0.Title                  AS Title,");
            sql.AppendFormat(@"T0.Position               AS Position,");
            sql.AppendFormat(@"T0.Name                   AS FullName,");
            // ISNULL turns missing name parts into empty strings, so these three columns never
            // come back as database nulls.
            sql.AppendFormat(@"ISNULL(T0.FirstName,'')   AS FirstName,");
            sql.AppendFormat(@"ISNULL(T0.MiddleName,'')  AS MiddleName,");
            sql.AppendFormat(@"ISNULL(T0.LastName,'')    AS LastName,");
            sql.AppendFormat(@"T0.Address                AS Address,");
            sql.AppendFormat(@"T0.Tel1                   AS TelePhone1,");
            sql.AppendFormat(@"T0.Tel2                   AS TelePhone2,");
            sql.AppendFormat(@"T0.Cellolar               AS Mobile,     ");
            sql.AppendFormat(@"T0.Fax                    AS Fax,");
            sql.AppendFormat(@"T0.E_MailL                AS Email,");
            sql.AppendFormat(@"T0.Active                 AS Active");
            sql.AppendFormat(@"FROM [{0}].dbo.OCPR T0", EscapeIdentifier(request.DatabaseToWorkWith));
            // The contact code is the primary key, so at most one row is expected.
            sql.AppendFormat(@"WHERE T0.CntctCode = @ContactCode");

            var command = new DataLayerCommand(sql.ToString());
            command.AddParameter("@ContactCode", request.PrimaryKey);

            // Dispose the datalayer record after we are complete.
            using (var contactPerson = instance.GetRecord(command, QueryParsingOptions.AssumeCommandIsDirectSQL))
            {
                // No contact with that code gives null instead of a response with an empty
                // transport object.
                if (!contactPerson.HasRow)
                {
                    return null;
                }

                var cardCode = contactPerson.GetValueAsString("CardCode");
                var contactCode = contactPerson.GetValueAsInteger("ContactCode");
                var gender = contactPerson.GetValueAsString("Gender");
                var actualGender = Gender.Unknown;
                switch (gender)
                {
                    case "M":
                        actualGender = Gender.Male;
                        break;
                    case "F":
                        actualGender = Gender.Female;
                        break;
                }
                var title = contactPerson.GetValueAsString("Title");
                var position = contactPerson.GetValueAsString("Position");
                var fullName = contactPerson.GetValueAsString("FullName");
                var firstName = contactPerson.GetValueAsString("FirstName");
                var middleName = contactPerson.GetValueAsString("MiddleName");
                var lastName = contactPerson.GetValueAsString("LastName");
                var address = contactPerson.GetValueAsString("Address");
                var phone1 = contactPerson.GetValueAsString("TelePhone1");
                var phone2 = contactPerson.GetValueAsString("TelePhone2");
                var mobile = contactPerson.GetValueAsString("Mobile");
                var fax = contactPerson.GetValueAsString("Fax");
                var email = contactPerson.GetValueAsString("Email");
                var active = contactPerson.GetValueAsBoolean("Active");

                var udfValues = new List<IUdfValue>();
                // Each UDF definition is cloned and filled from the column named "U_" plus its
                // alias; for an alias of Region the value comes from U_Region and the display text
                // from U_Region_RELATEDVALUE.
                foreach (var kvp in udfDictionary)
                {

                    var outputUdf = kvp.Value.Clone();
                    var udfKey = "U_" + kvp.Value.Alias;

                    switch (kvp.Value.Type)
                    {
                        // A UDF whose type is Null is read the same way as a string.
                        case UdfType.Null:
                        case UdfType.String:
                            outputUdf.ValueAsString = contactPerson.GetValueAsString(udfKey);
                            break;
                        case UdfType.Int:
                            outputUdf.ValueAsInteger = contactPerson.GetValueAsInteger(udfKey);
                            break;
                        case UdfType.Double:
                            outputUdf.ValueAsDouble = contactPerson.GetValueAsDouble(udfKey);
                            break;
                        case UdfType.DateTime:
                            outputUdf.ValueAsDateTime = contactPerson.GetValueAsDateTime(udfKey);
                            break;
                        // Any other UDF type throws, which aborts the whole lookup rather than
                        // skipping that field.
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    // The related-table display value is read for every UDF whatever its type.
                    outputUdf.RelatedTableDisplayValue = contactPerson.GetValueAsString(udfKey + "_RELATEDVALUE");

                    udfValues.Add(outputUdf);

                }
                dto.Database = request.DatabaseToWorkWith;
                dto.UdfValues = udfValues;
                dto.CardCode = cardCode;
                dto.ContactCode = contactCode;
                dto.Gender = actualGender;
                dto.Title = title;
                dto.Position = position;
                dto.ContactName = fullName;
                dto.FirstName = firstName;
                dto.MiddleName = middleName;
                dto.LastName = lastName;
                dto.Address = address;
                dto.Phone1 = phone1;
                dto.Phone2 = phone2;
                dto.Mobile = mobile;
                dto.Fax = fax;
                dto.EmailAddress = email;
                dto.Active = active;
            }

            // The response is labelled with the requested database name, which also goes into the
            // transport object.
            return new ContactPersonResponse(request.DatabaseToWorkWith, dto);
        }

        /// <summary>
        /// The cast throws InvalidCastException if the request is not a ContactUpdateRequest. The
        /// connection is resolved from the header and the transport object's own Database field,
        /// not from a separate request-level database.
        /// </summary>
        public IResponse Update(HeaderPacket header, ISingleDatabaseRequest request)
        {
            var contactRequest = (ContactUpdateRequest)request;
            var connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(header, contactRequest.ContactPersonTransportObject.Database);
            DiApiWorkerController.Instance.UpdateContactPerson(connectionInformation, contactRequest.ContactPersonTransportObject);
            // The contact code from the transport object is converted to text for the response.
            return new ContactUpdateResponse(contactRequest.ContactPersonTransportObject.Database, contactRequest.ContactPersonTransportObject.ContactCode.ToString());
        }

        public IResponse Add(HeaderPacket header, ISingleDatabaseRequest request)
        {
            var newContactRequest = (NewContactRequest)request;
            var connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(header, newContactRequest.ContactPersonTransportObject.Database);
            DiApiWorkerController.Instance.NewContactPerson(connectionInformation, newContactRequest.ContactPersonTransportObject);
            // The response carries an empty first argument and the partner's card code; no contact
            // code for the new contact is returned here.
            return new NewContactResponse(string.Empty, newContactRequest.ContactPersonTransportObject.CardCode);
        }

        /// <summary>
        /// Doubling each ']' keeps the name inside a single bracketed identifier, so "a]b" becomes
        /// "a]]b"; null passes through as null.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            return name == null ? null : name.Replace("]", "]]");
        }
    }
}
