/*
 * Lists the active contact persons of one business partner. Get rejects a blank card code or
 * database by returning null. Otherwise it queries OCPR for rows with that CardCode and Active =
 * 'Y', and turns each row into a ContactInformation with the gender letter mapped to the Gender
 * enum. The result is a ContactInformationResponse carrying the card code, the database and the
 * list.
 */
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using SBO.DataAccess;
using ServerComponent.Worker.Model;
using System.Collections.Generic;

namespace ServerComponent.Worker.Control
{
    public class GetContactPersonListController : IDataGetController<IBpContactsInformationRequest, IContactInformationResponse>
    {
        public GetContactPersonListController(IDataLayerInstance dataLayerInstance)
        {
            this._dataLayerInstance = dataLayerInstance;
            this._sqlHelper = new SqlHelper(dataLayerInstance);
        }

        public IContactInformationResponse Get(HeaderPacket header, IBpContactsInformationRequest request)
        {
            var contactInformationList = new List<IContactInformation>();
            var cardCode = request.CardCode;
            var database = request.DatabaseToWorkWith;

            // Null or whitespace input returns null before any query runs; past this check
            // database is non-null, which is why Replace below is called without the ?. operator.
            if (string.IsNullOrWhiteSpace(cardCode) || string.IsNullOrWhiteSpace(database))
                return null;

            var sqlBuilder = this._sqlHelper.InitializeSqlBuilder();
            sqlBuilder.AppendFormat("SELECT ");
            sqlBuilder.AppendFormat("T0.CardCode, ");
            sqlBuilder.AppendFormat("T0.CntctCode,");
            sqlBuilder.AppendFormat("T0.Gender,");
            sqlBuilder.AppendFormat("T0.Title,");
            sqlBuilder.AppendFormat("T0.Name,");
            sqlBuilder.AppendFormat("T0.Position,");
            sqlBuilder.AppendFormat("T0.Tel1,");
            sqlBuilder.AppendFormat("T0.Cellolar,");
            sqlBuilder.AppendFormat("T0.E_MailL ");
            // Doubling ] keeps the database name inside the bracketed identifier.
            sqlBuilder.AppendFormat("FROM [{0}].dbo.OCPR T0", database.Replace("]", "]]"));
            sqlBuilder.AppendFormat("WHERE T0.CardCode = @CardCode");
            // Inactive contacts are left out of the list.
            sqlBuilder.AppendFormat("AND T0.Active = 'Y'");

            var dataLayerCommand = new DataLayerCommand(sqlBuilder.ToString());
            dataLayerCommand.AddParameter("@CardCode", cardCode);

            // With no matching rows the loop does nothing and the response carries an empty list,
            // unlike the null returned for blank input.
            using (var records = this._dataLayerInstance.GetRecords(dataLayerCommand))
            {
                foreach (var record in records.Rows)
                {
                    var contactCardCode = record.GetValueAsString("CardCode");
                    var contactCode = record.GetValueAsInteger("CntctCode");
                    var guiGender = record.GetValueAsString("Gender");

                    var gender = Gender.NotApplicable;

                    // Case-sensitive: only M and F map to Male and Female; any other value stays
                    // NotApplicable.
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
                    var name = record.GetValueAsString("Name");
                    var position = record.GetValueAsString("Position");
                    var phone = record.GetValueAsString("Tel1");
                    var mobilePhone = record.GetValueAsString("Cellolar");
                    var email = record.GetValueAsString("E_MailL");

                    // Each item is tagged with the request's database rather than a value from the
                    // row.
                    var contactInformation = new ContactInformation(contactCardCode, database, contactCode, gender, title, name, position, phone, mobilePhone, email);

                    contactInformationList.Add(contactInformation);
                }
            }

            return new ContactInformationResponse(cardCode, database, contactInformationList);
        }

        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;
    }
}
