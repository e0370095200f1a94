/*
 * Loads one document, header and lines, by its DocEntry from the tables chosen for the request's
 * object type, and returns it as a SapDocument inside a GetDocumentResponse. Get first reads the
 * header joined with the document's address table and the company currencies. It then fetches the
 * customer's shipping addresses through GetDocumentAddressController to find the shipping tax
 * code, and reads the header UDFs through a GetUdfController. Only after the SapDocument is built
 * does it query the line table and the line UDFs, filling the list that was passed to the
 * document. Finally it appends one extra line that holds only UDFs.
 */
namespace ServerComponent.Worker.Control
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using global::Elderix.Utilities;

    using Common.Interfaces.Model;
    using Common.Mappers;
    using Common.Model;

    using Connector.Web.Shared.Model;

    using SBO.DataAccess;

    using ServerComponent.Worker.Model;

    using IUdfEx = Common.Interfaces.Model.IUdfEx;

    public class GetDocumentController : IDataGetController<GetDocumentRequest, GetDocumentResponse>
    {
        #region Fields

        private readonly IDataLayerInstance _dataLayerInstance;

        private readonly SqlHelper _sqlHelper;

        /// <summary>
        /// Created once per controller and used for both the header UDF call and the line UDF call.
        /// </summary>
        private readonly GetUdfController _getUdfController;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// The SqlHelper, the GetUdfController and the address controller created in Get all use
        /// the caller's data layer instance, so every query of one Get runs through the same
        /// IDataLayerInstance.
        /// </summary>
        public GetDocumentController(IDataLayerInstance dataLayerInstance)
        {
            this._dataLayerInstance = dataLayerInstance;
            this._sqlHelper = new SqlHelper(dataLayerInstance);
            this._getUdfController = new GetUdfController(this._dataLayerInstance);
        }

        #endregion

        #region Public Methods

        public GetDocumentResponse Get(HeaderPacket header, GetDocumentRequest request)
        {
            // The document table name drives the other two table names. Dropping its first
            // character and adding 12 gives the address table, and adding 1 gives the line table;
            // a table named ORDR would give RDR12 and RDR1.
            var documentTable = ObjectTypeToTableHelper.GetTableFromObjectType(request.ObjectType);
            // Null becomes empty and ] is doubled so the database name fits inside the [ ]
            // identifier used in every FROM and JOIN.
            var database = (request.DatabaseToWorkWith ?? string.Empty).Replace("]", "]]");

            var addressTable = string.Format("{0}12", documentTable.Substring(1));

            var sqlBuilder = this._sqlHelper.InitializeSqlBuilder();

            sqlBuilder.AppendFormat("SELECT ");
            // MAX collapses OADM to one value per column, so each subquery is a scalar; the
            // results feed LocalCurrency and SystemCurrency on the header row.
            sqlBuilder.AppendFormat("(SELECT MAX(MainCurncy) FROM [{0}].dbo.OADM) AS LocalCurrency,", database);
            sqlBuilder.AppendFormat("(SELECT MAX(SysCurrncy) FROM [{0}].dbo.OADM) AS SystemCurrency,", database);
            sqlBuilder.AppendFormat("T0.ShipToCode,");
            sqlBuilder.AppendFormat("T0.PayToCode,");
            sqlBuilder.AppendFormat("T1.StateB,");
            sqlBuilder.AppendFormat("T1.StreetB,");
            sqlBuilder.AppendFormat("T1.ZipCodeB,");
            sqlBuilder.AppendFormat("T1.CountryB,");
            sqlBuilder.AppendFormat("T1.CityB,");
            sqlBuilder.AppendFormat("T1.StateS,");
            sqlBuilder.AppendFormat("T1.StreetS,");
            sqlBuilder.AppendFormat("T1.ZipCodeS,");
            sqlBuilder.AppendFormat("T1.CountryS,");
            sqlBuilder.AppendFormat("T1.CityS,");
            sqlBuilder.AppendFormat("T0.DocNum,");
            sqlBuilder.AppendFormat("T0.CardCode,");
            sqlBuilder.AppendFormat("T0.CardName,");
            sqlBuilder.AppendFormat("T0.CntctCode,");
            sqlBuilder.AppendFormat("T0.NumAtCard,");
            sqlBuilder.AppendFormat("T0.Series,");
            sqlBuilder.AppendFormat("T0.DocStatus,");
            sqlBuilder.AppendFormat("T0.DocDate,");
            sqlBuilder.AppendFormat("T0.DocDueDate,");
            sqlBuilder.AppendFormat("T0.TaxDate,");
            sqlBuilder.AppendFormat("T0.SlpCode,");
            sqlBuilder.AppendFormat("T0.OwnerCode,");
            sqlBuilder.AppendFormat("T0.Comments,");
            sqlBuilder.AppendFormat("T0.DiscPrcnt,");
            sqlBuilder.AppendFormat("T0.DiscSum,");
            sqlBuilder.AppendFormat("T0.GroupNum,");
            sqlBuilder.AppendFormat("T0.Project,");
            sqlBuilder.AppendFormat("T0.DocTotal,");
            sqlBuilder.AppendFormat("T0.DocTotalFC,");
            sqlBuilder.AppendFormat("T0.DocTotalSy,");
            sqlBuilder.AppendFormat("T0.VatSum,");
            sqlBuilder.AppendFormat("T0.VatSumFC,");
            sqlBuilder.AppendFormat("T0.VatSumSy,");
            sqlBuilder.AppendFormat("T0.DocCur,");
            sqlBuilder.AppendFormat("T0.CurSource,");
            sqlBuilder.AppendFormat("T0.DocRate,");
            sqlBuilder.AppendFormat("T0.SysRate,");
            sqlBuilder.AppendFormat("T0.TotalExpns,");
            sqlBuilder.AppendFormat("T0.TotalExpFC,");
            sqlBuilder.AppendFormat("T0.TotalExpSC,");
            sqlBuilder.AppendFormat("T0.PaidSum,");
            sqlBuilder.AppendFormat("T0.PaidSumFc,");
            sqlBuilder.AppendFormat("T0.PaidSumSc,");
            sqlBuilder.AppendFormat("T0.DiscSumFC,");
            sqlBuilder.AppendFormat("T0.DiscSumSy,");
            sqlBuilder.AppendFormat("T0.DocType AS ItemOrService");
            sqlBuilder.AppendFormat("FROM [{0}].dbo.{1} T0", database, documentTable);
            // The LEFT JOIN keeps the header row even when the address table has no row for this
            // DocEntry; the address columns are then NULL.
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.{1} T1 ON T0.DocEntry = T1.DocEntry", database, addressTable);
            sqlBuilder.AppendFormat("WHERE T0.DocEntry = @DocEntry");

            var command = new DataLayerCommand(sqlBuilder.ToString());
            // Only the key is bound as a parameter; the database and table names are formatted
            // into the text.
            command.AddParameter("@DocEntry", request.PrimaryKey);

            ISapDocument outputSapDocument;
            var sapDocumentLines = new List<ISapDocumentLine>();
            using (var result = this._dataLayerInstance.GetRecord(command))
            {
                // A missing DocEntry throws, with the object type and the key in the message,
                // instead of returning an empty document.
                if (!result.HasRow)
                {
                    throw new Exception(string.Format("Document of type '{0}' with primary key '{1}' was not found", request.ObjectType, request.PrimaryKey));
                }

                var localCurrency = result.GetValueAsString("LocalCurrency");
                var systemCurrency = result.GetValueAsString("SystemCurrency");
                var documentCurrency = result.GetValueAsString("DocCur");
                // When the document currency equals the local currency, the foreign-currency
                // columns are not read and each document-currency amount repeats the local amount.
                // For example, local EUR with DocCur EUR makes documentTotalDocumentCurrency equal
                // DocTotal, while DocCur USD takes DocTotalFC.
                var isLocalCurrency = localCurrency == documentCurrency;

                var documentNumber = result.GetValueAsInteger("DocNum");
                var customerCode = result.GetValueAsString("CardCode");
                var customerName = result.GetValueAsString("CardName");
                var contactCode = result.GetValueAsInteger("CntctCode");
                var numAtCard = result.GetValueAsString("NumAtCard");
                var seriesNo = result.GetValueAsInteger("Series");
                var documentStatus = result.GetValueAsString("DocStatus");
                var documentDate = result.GetValueAsDateTime("DocDate");
                var dueDate = result.GetValueAsDateTime("DocDueDate");
                var taxDate = result.GetValueAsDateTime("TaxDate");
                var salesEmployeeCode = result.GetValueAsInteger("SlpCode");
                var ownerCode = result.GetValueAsInteger("OwnerCode");
                var note = new StringBuilder();
                // Comments is split at each carriage return and rebuilt with AppendLine, so every
                // piece, including the last, ends with Environment.NewLine; a\rb becomes a, a line
                // break, b, a line break.
                foreach (var noteLine in result.GetValueAsString("Comments").Split('\r'))
                {
                    note.AppendLine(noteLine);
                }

                var discountPercentage = result.GetValueAsDecimal("DiscPrcnt");
                // numbertAtCard is filled from GroupNum and buisnessPartner from Project, and both
                // are passed to SapDocument in those positions.
                var numbertAtCard = result.GetValueAsInteger("GroupNum");
                var buisnessPartner = result.GetValueAsString("Project");
                var discountAmount = result.GetValueAsDecimal("DiscSum");
                result.GetValueAsDecimal("DiscSumSy");
                if (!isLocalCurrency)
                {
                    result.GetValueAsDecimal("DiscSumFC");
                }

                // CurSource holds a code string, which the helper turns into the currency-source
                // enum.
                var currencySource = CurrencySourceCodeToEnumHelper.GetEnumFromCode(result.GetValueAsString("CurSource"));
                var documentRate = result.GetValueAsDecimal("DocRate");
                var systemRate = result.GetValueAsDecimal("SysRate");

                var documentTotal = result.GetValueAsDecimal("DocTotal");
                var documentTotalSystemCurrency = result.GetValueAsDecimal("DocTotalSy");
                var documentTotalDocumentCurrency = isLocalCurrency ? documentTotal : result.GetValueAsDecimal("DocTotalFC");

                var documentVatTotal = result.GetValueAsDecimal("VatSum");
                var documentVatTotalSystemCurrency = result.GetValueAsDecimal("VatSumSy");
                var documentVatTotalDocumentCurrency = isLocalCurrency ? documentVatTotal : result.GetValueAsDecimal("VatSumFC");

                var additionalExpenses = result.GetValueAsDecimal("TotalExpns");
                var additionalExpensesSystemCurrency = result.GetValueAsDecimal("TotalExpSC");
                var additionalExpensesDocumentCurrency = isLocalCurrency ? additionalExpenses : result.GetValueAsDecimal("TotalExpFC");

                var paidAmount = result.GetValueAsDecimal("PaidSum");
                var paidAmountSystemCurrency = result.GetValueAsDecimal("PaidSumSc");
                var paidAmountDocumentCurrency = isLocalCurrency ? paidAmount : result.GetValueAsDecimal("PaidSumFc");

                // Shipping columns end in S and billing columns in B, both taken from the address
                // table joined above.
                var shippingAddressCode = result.GetValueAsString("ShipToCode");
                var shippingAddressStreet = result.GetValueAsString("StreetS");
                var shippingAddressCity = result.GetValueAsString("CityS");
                var shippingAddressZipCode = result.GetValueAsString("ZipCodeS");
                var shippingAddressCountry = result.GetValueAsString("CountryS");
                var shippingAddressState = result.GetValueAsString("StateS");

                var billingAddressCode = result.GetValueAsString("PayToCode");
                var billingAddressStreet = result.GetValueAsString("StreetB");
                var billingAddressCity = result.GetValueAsString("CityB");
                var billingAddressZipCode = result.GetValueAsString("ZipCodeB");
                var billingAddressCountry = result.GetValueAsString("CountryB");
                var billingAddressState = result.GetValueAsString("StateB");

                var itemOrService = result.GetValueAsString("ItemOrService");

                // The value defaults to Item. Only S, in either case, changes it to Service, so I,
                // an empty value or any other letter gives Item.
                ItemOrService itemOrServiceEnum = ItemOrService.Item;
                switch (itemOrService.ToUpperInvariant())
                {
                    case "I":
                        itemOrServiceEnum = ItemOrService.Item;
                        break;
                    case "S":
                        itemOrServiceEnum = ItemOrService.Service;
                        break;
                }

                // The shipping tax code is not in the header query. All of the customer's shipping
                // addresses are read from CRD1, and the one whose code equals ShipToCode supplies
                // the tax code; with no match it stays null. The billing address below always gets
                // a null tax code.
                string shippingTaxCode = null;
                var getDocumentAddressController = new GetDocumentAddressController(this._dataLayerInstance);
                var getDocumentAddressResponse = getDocumentAddressController.Get(header, new GetDocumentAddressRequest(request.DatabaseToWorkWith, customerCode, DocumentAddressType.Shipping));
                var shippingTaxCodeResult = getDocumentAddressResponse.Addresses.FirstOrDefault(x => x.Code == shippingAddressCode);
                if (shippingTaxCodeResult != null)
                {
                    shippingTaxCode = shippingTaxCodeResult.TaxCode;
                }

                var shippingAddress = new DocumentAddress(
                    shippingAddressCode,
                    shippingAddressStreet,
                    shippingAddressCity,
                    shippingAddressZipCode,
                    shippingAddressCountry,
                    shippingAddressState,
                    shippingTaxCode);

                var billingAddress = new DocumentAddress(
                    billingAddressCode,
                    billingAddressStreet,
                    billingAddressCity,
                    billingAddressZipCode,
                    billingAddressCountry,
                    billingAddressState,
                    null);

                // Header UDFs are requested for the document table, keyed by the DocEntry column,
                // with this document's primary key passed as text.
                var udfsResponse = this._getUdfController.Get(
                    header,
                    new UdfsRequestEx(request.DatabaseToWorkWith, documentTable, request.PrimaryKey.ToString(), "DocEntry"));

                // The first value in the returned UDF map becomes the header's UDF list; if there
                // is none, the document gets an empty list.
                var udfs = udfsResponse.Udfs.Values.FirstOrDefault();

                // sapDocumentLines is still empty at this point; the line query below adds to this
                // same list object after the document has been built.
                outputSapDocument = new SapDocument(
                    request.DatabaseToWorkWith,
                    request.ObjectType,
                    request.PrimaryKey,
                    documentNumber,
                    customerCode,
                    customerName,
                    contactCode,
                    numAtCard,
                    new NumberingSeries { SeriesNumber = seriesNo },
                    documentStatus,
                    documentDate,
                    dueDate,
                    taxDate,
                    salesEmployeeCode,
                    ownerCode,
                    note.ToString(),
                    discountPercentage,
                    numbertAtCard,
                    buisnessPartner,
                    currencySource,
                    documentCurrency,
                    documentRate,
                    systemCurrency,
                    systemRate,
                    localCurrency,
                    documentTotal,
                    documentTotalSystemCurrency,
                    documentTotalDocumentCurrency,
                    documentVatTotal,
                    documentVatTotalSystemCurrency,
                    documentVatTotalDocumentCurrency,
                    additionalExpenses,
                    additionalExpensesSystemCurrency,
                    additionalExpensesDocumentCurrency,
                    paidAmount,
                    paidAmountSystemCurrency,
                    paidAmountDocumentCurrency,
                    shippingAddress,
                    billingAddress,
                    itemOrServiceEnum,
                    sapDocumentLines,
                    udfs ?? new List<IUdfEx>());
            }

            var documentLineTable = string.Format("{0}1", documentTable.Substring(1));
            // Line UDFs are requested for the same DocEntry with LineNum as an extra key. The
            // response is indexed by line number in the loop and by int.MaxValue after it.
            var udfLinesResponse = this._getUdfController.Get(
                header,
                new UdfsRequestEx(request.DatabaseToWorkWith, documentLineTable, request.PrimaryKey.ToString(), "DocEntry", "LineNum"));

            sqlBuilder = this._sqlHelper.InitializeSqlBuilder();

            sqlBuilder.AppendFormat("SELECT ");
            sqlBuilder.AppendFormat("T0.LineNum, ");
            sqlBuilder.AppendFormat("T0.BaseRef, ");
            sqlBuilder.AppendFormat("T0.BaseEntry, ");
            sqlBuilder.AppendFormat("T0.BaseLine, ");
            sqlBuilder.AppendFormat("T0.BaseType, ");
            sqlBuilder.AppendFormat("T0.ItemCode,");
            sqlBuilder.AppendFormat("T0.Dscription,");
            sqlBuilder.AppendFormat("T0.Quantity,");
            sqlBuilder.AppendFormat("T0.OpenQty,");
            sqlBuilder.AppendFormat("T0.Currency,");
            sqlBuilder.AppendFormat("T0.VatPrcnt,");
            sqlBuilder.AppendFormat("T0.PriceBefDi,");
            sqlBuilder.AppendFormat("T0.DiscPrcnt,");
            sqlBuilder.AppendFormat("T0.Rate,");
            sqlBuilder.AppendFormat("T0.SpecPrice,");
            sqlBuilder.AppendFormat("T0.Project,");
            sqlBuilder.AppendFormat("T0.ShipDate,");
            sqlBuilder.AppendFormat("T0.LineStatus,");
            sqlBuilder.AppendFormat("T1.OnHand,");
            sqlBuilder.AppendFormat("T0.AcctCode AS GLAccount,");
            // Where a line has no TaxCode, its VatGroup is returned under the TaxCode name.
            sqlBuilder.AppendFormat(@"ISNULL(T0.TaxCode, T0.VatGroup) AS TaxCode,");
            sqlBuilder.AppendFormat("T0.WhsCode");
            sqlBuilder.AppendFormat("FROM [{0}].dbo.{1} T0", database, documentLineTable);
            // The item master join only supplies OnHand. It is a LEFT JOIN, so lines whose
            // ItemCode has no OITM row are still returned.
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.{1} T1 ON T0.ItemCode = T1.ItemCode", database, "OITM");
            sqlBuilder.AppendFormat("WHERE T0.DocEntry = @DocEntry");

            // A new command is needed for the line query, bound to the same key under the same
            // @DocEntry name.
            command = new DataLayerCommand(sqlBuilder.ToString());
            command.AddParameter("@DocEntry", request.PrimaryKey);

            using (var result = this._dataLayerInstance.GetRecords(command))
            {
                foreach (var record in result.Rows)
                {
                    var linenumber = record.GetValueAsInteger("LineNum");
                    var itemNo = record.GetValueAsString("ItemCode");
                    var description = record.GetValueAsString("Dscription");
                    var quantity = record.GetValueAsDecimal("Quantity");
                    var openQty = record.GetValueAsDecimal("OpenQty");
                    var unitPrice = record.GetValueAsDecimal("Rate");
                    var currency = record.GetValueAsString("Currency");
                    var unitPriceBeforeDiscount = record.GetValueAsDecimal("PriceBefDi");
                    var discountPercent = record.GetValueAsDecimal("DiscPrcnt");
                    var taxCode = record.GetValueAsString("TaxCode");
                    var taxPercentage = record.GetValueAsDecimal("VatPrcnt");
                    var warehouseCode = record.GetValueAsString("WhsCode");
                    var accountCode = record.GetValueAsString("GLAccount");
                    var manualPrice = record.GetValueAsBoolean("SpecPrice");
                    var project = record.GetValueAsString("Project");
                    var shipDate = record.GetValueAsDateTime("ShipDate");
                    var onHand = record.GetValueAsDecimal("OnHand");
                    var baseEntry = record.GetValueAsInteger("BaseEntry");
                    var baseline = record.GetValueAsInteger("BaseLine");
                    var baseref = record.GetValueAsInteger("BaseRef");
                    var baseType = record.GetValueAsInteger("BaseType");
                    // Any LineStatus other than O counts as closed.
                    var isLineClosed = record.GetValueAsString("LineStatus") != "O";
                    // When any line UDFs came back, this line's list is looked up by its LineNum;
                    // otherwise the line gets an empty list.
                    var udfs = udfLinesResponse.Udfs.Count > 0 ? udfLinesResponse.Udfs[linenumber] : new List<IUdfEx>();

                    sapDocumentLines.Add(new SapDocumentLine(
                        linenumber,
                        itemNo,
                        description,
                        quantity,
                        openQty,
                        currency,
                        unitPriceBeforeDiscount,
                        discountPercent,
                        taxCode,
                        taxPercentage,
                        warehouseCode,
                        accountCode,
                        true,
                        unitPrice,
                        manualPrice,
                        project,
                        shipDate,
                        onHand,
                        udfs,
                        baseEntry,
                        baseline,
                        baseref,
                        baseType,
                        isLineClosed));
                }
            }

            // After the real lines, one extra line built only from UDFs is always appended: from
            // the int.MaxValue entry when line UDFs exist, otherwise from an empty list. A
            // document with three line rows therefore ends with four entries.
            if (udfLinesResponse.Udfs.Count > 0)
            {
                sapDocumentLines.Add(new SapDocumentLine(udfLinesResponse.Udfs[int.MaxValue]));
            }
            else
            {
                sapDocumentLines.Add(new SapDocumentLine(new List<IUdfEx>()));
            }

            // The lines were added to the list handed to this document when it was built; the
            // response returns nothing besides the document.
            return new GetDocumentResponse(outputSapDocument);
        }

        #endregion
    }
}
