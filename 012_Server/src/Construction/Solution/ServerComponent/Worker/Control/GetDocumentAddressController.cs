/*
 * Reads one business partner's addresses of one kind, billing or shipping, from the CRD1 table of
 * the requested database and returns them in a GetDocumentAddressResponse. The constructor builds
 * a SqlHelper over the same data layer. Get assembles the query through that helper, binds the
 * card code and a one-letter address type, and maps each returned row to a DocumentAddress.
 * GetDocumentController calls it to find the tax code of a document's shipping address.
 */
namespace ServerComponent.Worker.Control
{
    using global::Elderix.Utilities;

    using Common.Model;

    using Connector.Web.Shared.Model;

    using SBO.DataAccess;

    using ServerComponent.Worker.Model;

    using System;
    using System.Collections.Generic;

    public class GetDocumentAddressController : IDataGetController<GetDocumentAddressRequest, GetDocumentAddressResponse>
    {
        #region Fields

        private readonly IDataLayerInstance _dataLayerInstance;

        private readonly SqlHelper _sqlHelper;

        #endregion

        #region Constructors and Destructors

        public GetDocumentAddressController(IDataLayerInstance dataLayerInstance)
        {
            this._dataLayerInstance = dataLayerInstance;
            this._sqlHelper = new SqlHelper(dataLayerInstance);
        }

        #endregion

        #region Public Methods

        public GetDocumentAddressResponse Get(HeaderPacket header, GetDocumentAddressRequest request)
        {
            var addresses = new List<DocumentAddress>();
            // A null database name becomes empty, and each ] is doubled so the name stays inside
            // the [ ] quoted identifier of the FROM clause; for example My]Db becomes My]]Db and
            // is written as [My]]Db].
            var database = (request.DatabaseToWorkWith ?? string.Empty).Replace("]", "]]");

            var sqlBuilder = this._sqlHelper.InitializeSqlBuilder();

            sqlBuilder.AppendFormat("SELECT ");
            sqlBuilder.AppendFormat("T0.Address, ");
            sqlBuilder.AppendFormat("T0.Street, ");
            sqlBuilder.AppendFormat("T0.ZipCode, ");
            sqlBuilder.AppendFormat("T0.City, ");
            sqlBuilder.AppendFormat("T0.Country, ");
            sqlBuilder.AppendFormat("T0.State,");
            sqlBuilder.AppendFormat("T0.TaxCode");
            sqlBuilder.AppendFormat("FROM ");
            sqlBuilder.AppendFormat("[{0}].dbo.CRD1 T0 ", database);
            sqlBuilder.AppendFormat("WHERE T0.CardCode = @CardCode");
            sqlBuilder.AppendFormat("AND T0.AdresType = @Type");

            // Only the database name is formatted into the SQL text; the card code and the address
            // type are bound as parameters.
            var command = new DataLayerCommand(sqlBuilder.ToString());
            command.AddParameter("@CardCode", request.CardCode);

            // Billing maps to B and Shipping to S in AdresType. Any other enum value throws before
            // the query runs, so @Type is always bound when GetRecords is reached.
            switch (request.AddressType)
            {
                case DocumentAddressType.Billing:
                    command.AddParameter("@Type", "B");
                    break;
                case DocumentAddressType.Shipping:
                    command.AddParameter("@Type", "S");
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // The using block disposes the record set after all rows are copied. If no rows match,
            // the response holds an empty list and no error is raised.
            using (var result = this._dataLayerInstance.GetRecords(command))
            {
                foreach (var record in result.Rows)
                {
                    var address = record.GetValueAsString("Address");
                    var street = record.GetValueAsString("Street");
                    var zipCode = record.GetValueAsString("ZipCode");
                    var city = record.GetValueAsString("City");
                    var country = record.GetValueAsString("Country");
                    var state = record.GetValueAsString("State");
                    var taxCode = record.GetValueAsString("TaxCode");

                    // DocumentAddress takes city before zip code, unlike the column order of the
                    // query.
                    addresses.Add(new DocumentAddress(address, street, city, zipCode, country, state, taxCode));
                }
            }

            return new GetDocumentAddressResponse(addresses);
        }

        #endregion
    }
}
