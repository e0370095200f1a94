/*
 * Builds an unsaved document template for the requested object type. Get maps the object type to a
 * header table, gathers that table's UDFs plus one default line carrying the line table's UDFs,
 * and returns a partial document at once when no CardCode was sent. Otherwise one query reads the
 * partner's name, salesperson, default contact, default bill-to and ship-to addresses, currency,
 * project, payment terms, discount and today's exchange rates. The rates are then normalised, a
 * document date is chosen by type, and the requesting user's employee id is looked up before
 * everything is packed into a SapDocument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ServerComponent.Worker.Model;
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Mappers;
using Common.Model;
using Connector.Web.Shared.Model;
using SBO.DataAccess;

namespace ServerComponent.Worker.Control
{
    public class GetNewDocumentController : IDataGetController<GetNewDocumentRequest, GetDocumentResponse>
    {

        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;
        private readonly GetUdfControllerLegacy _getUdfController;
        /// <summary>
        /// Resolves the requesting user's identity, from which the employee id is taken.
        /// </summary>
        private readonly UserIdentificationController _userIdentificationController;

        public GetNewDocumentController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
            _getUdfController = new GetUdfControllerLegacy(_dataLayerInstance);
            _userIdentificationController = new UserIdentificationController(dataLayerInstance);
        }

        public GetDocumentResponse Get(HeaderPacket header, GetNewDocumentRequest request)
        {
            // The header table name drives both the header UDF lookup and, through
            // SapDocumentLines, the line table name.
            var table = ObjectTypeToTableHelper.GetTableFromObjectType(request.ObjectType);

            var udfExs = _getUdfController.Get(header, new UdfsRequest(request.DatabaseToWorkWith, table)).Udfs
                .Values
                .Select(x => x.GetAsEmptyUdfExWithDefaultValue())
                .ToList();

            // Lines are built before the CardCode check, so the partial document below also gets
            // its default line.
            var sapDocumentLines = SapDocumentLines(header, request, table);

            // We cannot complete query if there is no value provided, so we return partial document here
            if (string.IsNullOrWhiteSpace(request.CardCode))
            {
                // The partial document has no card name, today for all three dates, zero numeric
                // values, null for both address arguments and an empty header UDF list.
                return new GetDocumentResponse(new SapDocument(request.DatabaseToWorkWith, request.ObjectType, 0, 0, request.CardCode, string.Empty, request.ContactPersonCode, string.Empty, new NumberingSeries() { SeriesNumber = 0 }, "O", DateTime.Today, DateTime.Today, DateTime.Today, 0, 0, string.Empty, decimal.Zero, 0, string.Empty, CurrencySource.Document, string.Empty, decimal.Zero, string.Empty, decimal.Zero, string.Empty, decimal.Zero, decimal.Zero, decimal.Zero, decimal.Zero, decimal.Zero, decimal.Zero, decimal.Zero, decimal.Zero, decimal.Zero, decimal.Zero, decimal.Zero, decimal.Zero, null, null, ItemOrService.Item, sapDocumentLines, new List<IUdfEx>()));
            }

            var sqlBuilder = _sqlHelper.InitializeSqlBuilder();
            // Closing brackets are doubled so the name stays inside [ ]; the same escaped name is
            // used for every table reference below.
            var database = request.DatabaseToWorkWith?.Replace("]", "]]");

            sqlBuilder.AppendFormat("SELECT ");
            sqlBuilder.AppendFormat("T0.CardName,");
            sqlBuilder.AppendFormat("T0.SlpCode,");
            sqlBuilder.AppendFormat("T1.CntctCode AS 'ContactPersonCode',");
            // fields necessary in case business partner came from UX
            // so we update object with these values when updating record - partial update does not work.
            sqlBuilder.AppendFormat("T2.Address AS 'BillToAddress',");
            sqlBuilder.AppendFormat("T2.Street AS 'BillToStreet',");
            sqlBuilder.AppendFormat("T2.ZipCode AS 'BillToZip',");
            sqlBuilder.AppendFormat("T2.City AS 'BillToCity',");
            sqlBuilder.AppendFormat("T2.State AS 'BillToState',");
            sqlBuilder.AppendFormat("T2.Country AS 'BillToCountry',");
            sqlBuilder.AppendFormat("T2.TaxCode AS 'BillToTaxCode',");
            sqlBuilder.AppendFormat("T3.Address AS 'ShipToAddress',");
            sqlBuilder.AppendFormat("T3.Street AS 'ShipToStreet',");
            sqlBuilder.AppendFormat("T3.ZipCode AS 'ShipToZip',");
            sqlBuilder.AppendFormat("T3.City AS 'ShipToCity',");
            sqlBuilder.AppendFormat("T3.State AS 'ShipToState',");
            sqlBuilder.AppendFormat("T3.Country AS 'ShipToCountry',");
            sqlBuilder.AppendFormat("T3.TaxCode AS 'ShipToTaxCode',");
            sqlBuilder.AppendFormat("T0.Currency,");
            sqlBuilder.AppendFormat("T0.ProjectCod AS 'Project',");
            sqlBuilder.AppendFormat("T0.GroupNum AS 'PaymentTerms',");
            sqlBuilder.AppendFormat("T0.Discount AS 'DefaultHeaderLevelDiscount',");
            // Today's ORTT rate for the partner's currency, or 0 when no rate row exists for
            // @Today.
            sqlBuilder.AppendFormat("ISNULL((SELECT TS0.Rate FROM [{0}].dbo.ORTT TS0 WITH (NOLOCK) WHERE T0.Currency = TS0.Currency AND TS0.RateDate = @Today),0) AS 'BpCurrencyRate',", database);
            // The same lookup for the system currency; MAX turns the OADM read into a single
            // value.
            sqlBuilder.AppendFormat("ISNULL((SELECT TS0.Rate FROM [{0}].dbo.ORTT TS0 WITH (NOLOCK) WHERE TS0.Currency = (SELECT MAX(TSS0.SysCurrncy) FROM [{0}].dbo.OADM TSS0 WITH (NOLOCK)) AND TS0.RateDate = @Today),0) AS 'SystemCurrencyRate',", database);
            sqlBuilder.AppendFormat("(SELECT MAX(TS0.MainCurncy) FROM [{0}].dbo.OADM TS0 WITH (NOLOCK)) AS 'LocalCurrency',", database);
            sqlBuilder.AppendFormat("(SELECT MAX(TS0.SysCurrncy) FROM [{0}].dbo.OADM TS0 WITH (NOLOCK)) AS 'SystemCurrency'", database);

            sqlBuilder.AppendFormat("FROM");
            sqlBuilder.AppendFormat("[{0}].dbo.OCRD T0 WITH (NOLOCK)", database);
            // The default contact is matched by name (CntctPrsn against OCPR.Name) within the same
            // partner, which gives its numeric code; no match leaves that code null.
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OCPR T1  WITH (NOLOCK) ON T0.CntctPrsn = T1.Name AND T0.CardCode = T1.CardCode", database);
            // The default bill-to address is the CRD1 row named by BillToDef with type 'B'; the
            // ship-to join below does the same with ShipToDef and 'S'. Missing rows leave the
            // address columns null instead of dropping the partner row.
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.CRD1 T2  WITH (NOLOCK) ON T0.BillToDef = T2.Address AND T0.CardCode = T2.CardCode AND T2.AdresType = 'B'", database);
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.CRD1 T3  WITH (NOLOCK) ON T0.ShipToDef = T3.Address AND T0.CardCode = T3.CardCode AND T3.AdresType = 'S'", database);
            sqlBuilder.AppendFormat("WHERE T0.CardCode = @CardCode");

            var query = new DataLayerCommand(sqlBuilder.ToString());

            query.AddParameter("@CardCode", request.CardCode);
            // DateOnly binds today without a time part, so the comparison with RateDate is made on
            // the date alone.
            query.AddParameter("@Today", DateTime.Today.Date, DateTimeParameterOptions.DateOnly);

            using (var record = _dataLayerInstance.GetRecord(query))
            {
                // An unknown CardCode throws here, before the rate rules or the user lookup run.
                if (!record.HasRow)
                {
                    throw new Exception(string.Format("Document of type '{0}' could not be created as Business Partner with CardCode '{1}' was not found", request.ObjectType, request.CardCode));
                }

                var cardName = record.GetValueAsString("CardName");
                var salesPersonCode = record.GetValueAsInteger("SlpCode");
                var contactPersonCode = record.GetValueAsInteger("ContactPersonCode");
                var cardCurrency = record.GetValueAsString("Currency");
                var localCurrency = record.GetValueAsString("LocalCurrency");
                var systemCurrency = record.GetValueAsString("SystemCurrency");
                var bpCurrencyRate = record.GetValueAsDecimal("BpCurrencyRate");
                var systemCurrencyRate = record.GetValueAsDecimal("SystemCurrencyRate");

                // The card currency "##" becomes the local currency with rate 1. A card currency
                // equal to the local one, say EUR and EUR, also gets rate 1 whatever ORTT held. A
                // different currency such as USD keeps the ORTT rate, or 0 when today's rate is
                // missing.
                if (cardCurrency == "##")
                {
                    cardCurrency = localCurrency;
                    bpCurrencyRate = 1;
                }
                else if (cardCurrency == localCurrency)
                {
                    bpCurrencyRate = 1;
                }

                // The system rate is forced to 1 when system and local currency match; otherwise
                // it stays the ORTT value or 0.
                if (systemCurrency == localCurrency)
                {
                    systemCurrencyRate = 1;
                }

                // The document starts in the partner's currency with the partner rate.
                var documentCurrency = cardCurrency;
                var currencyRate = bpCurrencyRate;
                var project = record.GetValueAsString("Project");
                var paymentTerms = record.GetValueAsInteger("PaymentTerms");
                var discount = record.GetValueAsDecimal("DefaultHeaderLevelDiscount");

                var billToAddress = new DocumentAddress(
                    record.GetValueAsString("BillToAddress"),
                    record.GetValueAsString("BillToStreet"),
                    record.GetValueAsString("BillToCity"),
                    record.GetValueAsString("BillToZip"),
                    record.GetValueAsString("BillToCountry"),
                    record.GetValueAsString("BillToState"),
                    record.GetValueAsString("BillToTaxCode"));

                var shipTo = new DocumentAddress(
                    record.GetValueAsString("ShipToAddress"),
                    record.GetValueAsString("ShipToStreet"),
                    record.GetValueAsString("ShipToCity"),
                    record.GetValueAsString("ShipToZip"),
                    record.GetValueAsString("ShipToCountry"),
                    record.GetValueAsString("ShipToState"),
                    record.GetValueAsString("ShipToTaxCode"));

                // The username comes from the first login entry for this database; with no such
                // entry null is passed, and a null identity leaves employeeId at 0.
                var userIdentity = _userIdentificationController.GetUserIdentificationObject(request.DatabaseToWorkWith, header.LoginInformation.FirstOrDefault(x => x.Database == request.DatabaseToWorkWith)?.Username);

                int employeeId = 0;
                if (userIdentity != null)
                {
                    employeeId = userIdentity.EmployeeId;
                }

                // we set default today date
                DateTime documentDate;
                // Only the listed types get today as document date; every other object type gets
                // DateTime.MinValue.
                switch(request.ObjectType)
                {
                    case ObjectType.CreditMemo:
                    case ObjectType.Delivery:
                    case ObjectType.Return:
                    case ObjectType.PurchaseCreditMemo:
                    case ObjectType.GoodsReceiptPO:
                    case ObjectType.PurchaseReturn:
                    case ObjectType.PurchaseOrder:
                    case ObjectType.SalesQuotation:
                    case ObjectType.PurchaseQuotation:
                        documentDate = System.DateTime.Today;
                        break;
                    default:
                        documentDate = DateTime.MinValue;
                        break;
                }

                // A non-zero ContactPersonCode from the request overrides the partner's default
                // contact. The addresses are passed ship-to first, then bill-to, and the header
                // UDFs fetched at the start are attached here.
                return new GetDocumentResponse(
                    new SapDocument(
                        request.DatabaseToWorkWith,
                        request.ObjectType,
                        0,
                        0,
                        request.CardCode,
                        cardName,
                        request.ContactPersonCode != 0 ? request.ContactPersonCode : contactPersonCode, 
                        string.Empty, 
                        new NumberingSeries() { SeriesNumber = 0 },
                        "O",
                        DateTime.Today,
                        documentDate,
                        DateTime.Today,
                        salesPersonCode,
                        employeeId,
                        string.Empty,
                        discount,
                        paymentTerms,
                        project,
                        CurrencySource.Document,
                        documentCurrency,
                        currencyRate,
                        systemCurrency,
                        systemCurrencyRate,
                        localCurrency,
                        decimal.Zero,
                        decimal.Zero,
                        decimal.Zero,
                        decimal.Zero,
                        decimal.Zero,
                        decimal.Zero,
                        decimal.Zero,
                        decimal.Zero,
                        decimal.Zero,
                        decimal.Zero,
                        decimal.Zero,
                        decimal.Zero,
                        shipTo,
                        billToAddress,
                        ItemOrService.Item,
                        sapDocumentLines,
                        udfExs));
            }
        }

        /// <summary>
        /// Returns a one-element list whose single line carries the line table's UDFs, empty with
        /// their default values, so a new document starts with one blank line.
        /// </summary>
        private List<ISapDocumentLine> SapDocumentLines(HeaderPacket header, GetNewDocumentRequest request,string table)
        {
            // Dropping the first character and appending 1 turns a name like ORDR into RDR1; table
            // needs at least one character or Substring throws.
            var tableLine = table.Substring(1) + "1";

            var udfExs = _getUdfController.Get(header, new UdfsRequest(request.DatabaseToWorkWith, tableLine));

            return new List<ISapDocumentLine> {
                new SapDocumentLine(
                    udfExs.Udfs.Values
                                .Select(x => x.GetAsEmptyUdfExWithDefaultValue())
                                .ToList())
            };
        }

    }

}
