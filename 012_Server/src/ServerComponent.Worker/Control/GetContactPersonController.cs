/*
 * Loads one contact person by its numeric contact code and enriches it with user-defined fields
 * and its business partner. Get reads the OCPR row and returns null if there is none. Otherwise it
 * maps the columns, asks a GetUdfController for that row's UDFs and a newly created
 * GetBusinessPartnerController for the partner named by the row's CardCode. Everything is packed
 * into a ContactPersonTransportObject inside a ContactPersonResponse. Both helper controllers work
 * on the same data layer instance as this controller.
 */
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using SBO.DataAccess;
using ServerComponent.Worker.Model;
using System.Linq;

namespace ServerComponent.Worker.Control
{
    public class GetContactPersonController : IDataGetController<IContactPersonRequest, IContactPersonResponse>
    {
        /// <summary>
        /// The UDF controller is created once here and reused on every call, while the business
        /// partner controller is created anew inside each Get.
        /// </summary>
        public GetContactPersonController(IDataLayerInstance dataLayerInstance)
        {
            this._dataLayerInstance = dataLayerInstance;
            this._sqlHelper = new SqlHelper(dataLayerInstance);
            this._getUdfController = new GetUdfController(dataLayerInstance);
        }

        public IContactPersonResponse Get(HeaderPacket header, IContactPersonRequest request)
        {
            var contactPersonTranportObject = new ContactPersonTransportObject();

            var sqlBuilder = _sqlHelper.InitializeSqlBuilder();
            sqlBuilder.AppendFormat("SELECT");
            sqlBuilder.AppendFormat("T0.CardCode               AS CardCode,");
            sqlBuilder.AppendFormat("T0.CntctCode              AS ContactCode,");
            sqlBuilder.AppendFormat("T0.Gender                 AS Gender,");
            sqlBuilder.AppendFormat("T0.Title                  AS Title,");
            sqlBuilder.AppendFormat("T0.Position               AS Position,");
            sqlBuilder.AppendFormat("T0.Name                   AS FullName,");
            // ISNULL turns missing name parts into empty strings in the query itself.
            sqlBuilder.AppendFormat("ISNULL(T0.FirstName,'')   AS FirstName,");
            sqlBuilder.AppendFormat("ISNULL(T0.MiddleName,'')  AS MiddleName,");
            sqlBuilder.AppendFormat("ISNULL(T0.LastName,'')    AS LastName,");
            sqlBuilder.AppendFormat("T0.Address                AS Address,");
            sqlBuilder.AppendFormat("T0.Tel1                   AS TelePhone1,");
            sqlBuilder.AppendFormat("T0.Tel2                   AS TelePhone2,");
            sqlBuilder.AppendFormat("T0.Cellolar               AS Mobile,     ");
            sqlBuilder.AppendFormat("T0.Fax                    AS Fax,");
            sqlBuilder.AppendFormat("T0.E_MailL                AS Email,");
            sqlBuilder.AppendFormat("T0.Active                 AS Active");
            // Doubling ] keeps the database name inside the bracketed identifier.
            sqlBuilder.AppendFormat("FROM [{0}].dbo.OCPR T0", request.DatabaseToWorkWith?.Replace("]", "]]"));
            sqlBuilder.AppendFormat("WHERE T0.CntctCode = @ContactCode");

            var dataLayerCommand = new DataLayerCommand(sqlBuilder.ToString());
            dataLayerCommand.AddParameter("@ContactCode", request.PrimaryKey);

            using (var record = this._dataLayerInstance.GetRecord(dataLayerCommand))
            {
                // A missing contact yields null rather than an empty response, so callers have to
                // check for null before use.
                if (!record.HasRow)
                    return null;

                var cardCode = record.GetValueAsString("CardCode");

                var contactCode = record.GetValueAsInteger("ContactCode");

                var guiGender = record.GetValueAsString("Gender");

                var gender = Gender.NotApplicable;

                // Only the exact letters M and F, case-sensitive, map to Male and Female; any
                // other value stays NotApplicable.
                switch (guiGender)
                {
                    case "M":
                        gender = Gender.Male;
                        break;

                    case "F":
                        gender = Gender.Female;
                        break;
                }

                var title = record.GetValueAsString("Title");
                var position = record.GetValueAsString("Position");
                var contactName = record.GetValueAsString("FullName");
                var firstname = record.GetValueAsString("FirstName");
                var middleName = record.GetValueAsString("MiddleName");
                var lastName = record.GetValueAsString("LastName");
                var address = record.GetValueAsString("Address");
                var phone1 = record.GetValueAsString("TelePhone1");
                var phone2 = record.GetValueAsString("TelePhone2");
                var mobile = record.GetValueAsString("Mobile");
                var fax = record.GetValueAsString("Fax");
                var email = record.GetValueAsString("Email");
                var active = record.GetValueAsBoolean("Active");

                // UDFs are requested for table OCPR, with CntctCode as the key column and this
                // contact's code as the key value.
                var udsRequest = new UdfsRequestEx(request.DatabaseToWorkWith, "OCPR", contactCode.ToString(), "CntctCode", null);

                var getUdfResponse = this._getUdfController.Get(header, udsRequest);

                // Takes the first value of the returned Udfs collection; when the collection is
                // empty FirstOrDefault gives the type's default, which is stored as UdfExs.
                var udfExs = getUdfResponse.Udfs.Values.FirstOrDefault();

                var getBusinessPartnerController = new GetBusinessPartnerController(this._dataLayerInstance);

                // Looks up the business partner by this contact's CardCode in the same database;
                // its transport object becomes the contact's BusinessPartner.
                var businessPartnerInformation = getBusinessPartnerController.Get(header, new BusinessPartnerInformationRequest(request.DatabaseToWorkWith, cardCode));

                contactPersonTranportObject.BusinessPartner = businessPartnerInformation.BusinessPartnerTransportObject;
                contactPersonTranportObject.Database = request.DatabaseToWorkWith;

                contactPersonTranportObject.UdfExs = udfExs;

                contactPersonTranportObject.CardCode = cardCode;
                contactPersonTranportObject.ContactCode = contactCode;
                contactPersonTranportObject.Gender = gender;
                contactPersonTranportObject.Title = title;
                contactPersonTranportObject.Position = position;
                contactPersonTranportObject.ContactName = contactName;
                contactPersonTranportObject.FirstName = firstname;
                contactPersonTranportObject.MiddleName = middleName;
                contactPersonTranportObject.LastName = lastName;
                contactPersonTranportObject.Address = address;
                contactPersonTranportObject.Phone1 = phone1;
                contactPersonTranportObject.Phone2 = phone2;
                contactPersonTranportObject.Mobile = mobile;
                contactPersonTranportObject.Fax = fax;
                contactPersonTranportObject.EmailAddress = email;
                contactPersonTranportObject.Active = active;
                // Marked unchanged because the object has just been filled from the stored row.
                contactPersonTranportObject.IsChanged = false;
            }

            // Reached only after a row was found, so the transport object is fully populated here.
            return new ContactPersonResponse(
                request.DatabaseToWorkWith,
                contactPersonTranportObject
            );
        }

        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;
        private readonly GetUdfController _getUdfController;
    }
}
