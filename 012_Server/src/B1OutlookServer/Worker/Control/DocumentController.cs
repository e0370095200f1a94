/*
 * Reads sales and purchase documents for a business partner from a company database chosen by the
 * caller, through a data layer obtained from DatabaseFactoryController for the given API key.
 * GetBpDocuments returns a flat list of header summaries for one CardCode. GetDocument builds a
 * full DocumentTransportObject: FillDocumentTransportObject reads the header plus user-defined
 * fields in one query, then GetDocumentLines runs a second query for the rows and attaches them.
 * The helpers map an ObjectType to its header or lines table and escape the database name, which
 * is placed inside square brackets in every query.
 */
using System;
using System.Collections.Generic;
using Common.Model;
using Elderix.Utilities;
using SBO.DataAccess;
using ServerComponent.Shared.Control;

namespace ServerComponent.Worker.Control
{

    /// <summary>
    /// Stateless; every method opens its own data layer from the API key, so calls share no state
    /// and can run in any order.
    /// </summary>
    public static class DocumentController
    {
        /// <summary>
        /// Returns one B1Document per header row whose CardCode matches the request, in whatever
        /// order the database returns them; no matching rows gives a response with an empty list.
        /// </summary>
        public static BpDocumentsResponse GetBpDocuments(string apikey, BpDocumentsRequest request)
        {
            var documents = new List<B1Document>();             
            
            // An ObjectType with no mapping yields an empty string here, which is then placed
            // straight into the FROM clause.
            var table = GetTableFromObjectType(request.ObjectType);
            var sbo = new SqlBuilder();
            sbo.AppendFormat("SELECT T0.DocEntry AS PrimaryKey, T0.DocNum AS Number, T0.DocDate AS Date, T0.DocDueDate AS DueDate, T0.NumAtCard AS Description");
            // The database name is escaped and bracketed, while the table name comes from the
            // fixed mapping above; the card code goes in as a parameter rather than as text.
            sbo.AppendFormat("FROM [{0}].dbo.{1} T0", EscapeIdentifier(request.DataBase), table);
            sbo.AppendFormat("WHERE T0.CardCode = @CardCode");


            var dataLayer = DatabaseFactoryController.GetDataLayer(apikey);
            var dataLayerCommand = new DataLayerCommand(sbo.ToString());
            dataLayerCommand.AddParameter("@CardCode", request.CardCode);

            using (IDataLayerReader dataLayerReader = dataLayer.GetRecords(dataLayerCommand))
            {
                foreach (IDataLayerReaderRow dataLayerReaderRow in dataLayerReader.Rows)
                {
                    int primaryKey = dataLayerReaderRow.GetValueAsInteger("PrimaryKey");
                    int number = dataLayerReaderRow.GetValueAsInteger("Number");
                    DateTime date = dataLayerReaderRow.GetValueAsDateTime("Date");
                    DateTime dueDate = dataLayerReaderRow.GetValueAsDateTime("DueDate");
                    string description = dataLayerReaderRow.GetValueAsString("Description");

                    // Only the five selected columns are filled; the last two constructor
                    // arguments are always empty strings.
                    documents.Add(new B1Document(request.ObjectType, primaryKey, number, date, dueDate, description, string.Empty, string.Empty));
                }
            }

            return new BpDocumentsResponse(documents);
        }

        /// <summary>
        /// Only TransferDataType.All fills the response; for any other transfer type the response
        /// is returned with DocumentTransportObject left unassigned.
        /// </summary>
        public static DocumentResponse GetDocument(string apikey, DocumentRequest request)
        {
            var documentResponse = new DocumentResponse();

            switch (request.TransferType)
            {
                case TransferDataType.All:
                {
                    documentResponse.DocumentTransportObject = FillDocumentTransportObject(apikey, request);
                    break;
                }
            }

            return documentResponse;
        }

         /// <summary>
         /// Builds the header in one query, reads it into a transport object with an empty line
         /// list, and then fills Lines by calling GetDocumentLines. Throws if no header row matches
         /// the primary key.
         /// </summary>
         private static DocumentTransportObject FillDocumentTransportObject(string apikey, DocumentRequest request)
        {
            var table = GetTableFromObjectType(request.ObjectType);
            var dataLayer = DatabaseFactoryController.GetDataLayer(apikey);
            // Passed in empty; after the UDF call, each entry it holds decides which U_ column is
            // read back for that field in the loop further down.
            var usedUdfs = new Dictionary<string, UdfValue>();
            // The generated UDF column text goes into the select list ahead of the fixed columns,
            // aliased against T0 so it lines up with the FROM clause.
            var udfQuery = new UdfController(dataLayer).GetUdfSqlForDbAndTable(new UdfsRequest(request.DatabaseToWorkWith, table), usedUdfs, false, "T0");

            var sbo = new SqlBuilder();
            sbo.AppendFormat("SELECT ");
            sbo.AppendFormat(udfQuery);
            sbo.AppendFormat("T0.CardCode           AS Code,");
            sbo.AppendFormat("T0.CardName           AS Name,");
            sbo.AppendFormat("T0.DocNum             AS Number,");
            sbo.AppendFormat("T0.DocStatus          AS Status,");
            sbo.AppendFormat("T0.CntctCode          AS ContactCode,");
            sbo.AppendFormat("T0.NumAtCard          AS CustomerRefNumber,");
            sbo.AppendFormat("T0.DocCur\t\t        AS DocumentCurrency,");
            sbo.AppendFormat("T0.DocDate            AS PostingDate,");
            sbo.AppendFormat("T0.DocDueDate         AS DeliveryDate,");
            sbo.AppendFormat("T0.TaxDate            AS DocumentDate,");
            sbo.AppendFormat("T0.ReqDate\t\t    AS RequiredDate,");
            sbo.AppendFormat("T0.Comments           AS Remarks,");
            sbo.AppendFormat("T0.SlpCode            AS SalesEmployeeCode,");
            sbo.AppendFormat("T0.OwnerCode          AS OwnerCode,");
            sbo.AppendFormat("T0.DiscPrcnt          AS DiscountPercentage,");
            sbo.AppendFormat("T0.DocType            AS ItemOrService,");
            sbo.AppendFormat("T0.ShipToCode         AS ShipToAddressCode,");
            sbo.AppendFormat("T0.Address2           AS ShipToAddress,");
            sbo.AppendFormat("T0.PayToCode          AS BillToAddressCode,");
            sbo.AppendFormat("T0.Address            AS BillToAddress,");
            // Each CASE column uses the foreign-currency amount when it is non-zero and falls back
            // to the local amount otherwise, e.g. VatSumFC 0 and VatSum 19 gives Tax 19, while
            // VatSumFC 5 gives 5.
            sbo.AppendFormat("CASE WHEN T0.VatSumFC         <> 0     THEN T0.VatSumFC       ELSE T0.VatSum          END AS Tax,");
            sbo.AppendFormat("CASE WHEN T0.DiscSumFC        <> 0     THEN T0.DiscSumFC      ELSE T0.DiscSum         END AS DiscountAmount,");
            sbo.AppendFormat("CASE WHEN T0.TotalExpFC       <> 0     THEN T0.TotalExpFC     ELSE T0.TotalExpns      END AS Freight,");
            sbo.AppendFormat("CASE WHEN T0.DocTotalFC       <> 0     THEN T0.DocTotalFC     ELSE T0.DocTotal        END AS DocumentTotal,");
            // The last column has no trailing comma because FROM follows it.
            sbo.AppendFormat("CASE WHEN T0.PaidSumFc        <> 0     THEN T0.PaidSumFc      ELSE T0.PaidSum         END AS AppliedAmount");
            sbo.AppendFormat("FROM [{0}].dbo.{1} T0", EscapeIdentifier(request.DatabaseToWorkWith), table);
            sbo.AppendFormat("WHERE T0.DocEntry = @PrimaryKey");


            var dataLayerCommand = new DataLayerCommand(sbo.ToString());
            dataLayerCommand.AddParameter("@PrimaryKey", request.PrimaryKey);

            DocumentTransportObject documentTransportObject;
            using (IDataLayerRecord dataLayerRecord = dataLayer.GetRecord(dataLayerCommand))
            {
                // A missing row is an error rather than an empty result, so callers never get a
                // half-built object.
                if (!dataLayerRecord.HasRow)
                {
                    throw new Exception(string.Format("Document of type {0} with primary key: {1} was not found", request.ObjectType, request.PrimaryKey));
                }

                //Header
                var code = dataLayerRecord.GetValueAsString("Code");
                var name = dataLayerRecord.GetValueAsString("Name");
                var number = dataLayerRecord.GetValueAsInteger("Number");
                var documentCurrency = dataLayerRecord.GetValueAsString("DocumentCurrency");
                var status = dataLayerRecord.GetValueAsString("Status");
                var contactCode = dataLayerRecord.GetValueAsInteger("ContactCode");
                var customerRefNumber = dataLayerRecord.GetValueAsString("CustomerRefNumber");
                var postingDate = dataLayerRecord.GetValueAsDateTime("PostingDate");
                var deliveryDate = dataLayerRecord.GetValueAsDateTime("DeliveryDate");
                var documentDate = dataLayerRecord.GetValueAsDateTime("DocumentDate");
                var requiredDate = dataLayerRecord.GetValueAsDateTime("RequiredDate");
                var remarks = dataLayerRecord.GetValueAsString("Remarks");
                var salesEmployeeCode = dataLayerRecord.GetValueAsInteger("SalesEmployeeCode");
                var ownerCode = dataLayerRecord.GetValueAsInteger("OwnerCode");
                var discountPercentage = dataLayerRecord.GetValueAsDecimal("DiscountPercentage");
                var itemOrService = dataLayerRecord.GetValueAsString("ItemOrService");
                var shipToAddressCode = dataLayerRecord.GetValueAsString("ShipToAddressCode");
                var shipToAddress = dataLayerRecord.GetValueAsString("ShipToAddress");
                var billToAddressCode = dataLayerRecord.GetValueAsString("BillToAddressCode");
                var billToAddress = dataLayerRecord.GetValueAsString("BillToAddress");
                var tax = dataLayerRecord.GetValueAsDecimal("Tax");
                var discountAmount = dataLayerRecord.GetValueAsDecimal("DiscountAmount");
                var freight = dataLayerRecord.GetValueAsDecimal("Freight");
                var documentTotal = dataLayerRecord.GetValueAsDecimal("DocumentTotal");
                var appliedAmount = dataLayerRecord.GetValueAsDecimal("AppliedAmount");

                // Defaults hold when the stored code is neither O/C nor I/S, so an unexpected
                // status reads as Open and an unexpected type as Item.
                var documentStatus = Status.Open;
                var documentType = ItemOrService.Item;

                // Upper-casing first means a lower-case code such as "c" still maps to Closed.
                switch (status.ToUpperInvariant())
                {
                    case "O":
                        {
                            documentStatus = Status.Open;
                            break;
                        }
                    case "C":
                        {
                            documentStatus = Status.Closed;
                            break;
                        }
                }

                switch (itemOrService.ToUpperInvariant())
                {
                    case "I":
                        {
                            documentType = ItemOrService.Item;
                            break;
                        }
                    case "S":
                        {
                            documentType = ItemOrService.Service;
                            break;
                        }
                }

                var udfValues = new List<UdfValue>();
                // Each UDF entry is turned into a value object by reading its U_ column, which is
                // named from the alias, e.g. alias Region gives column U_Region.
                foreach (var kvp in usedUdfs)
                {
                    // Values are set on the object Clone returns, not on the dictionary entry
                    // itself.
                    var currentUdf = kvp.Value.Clone();
                    var field = string.Format("U_{0}", kvp.Value.Alias);
                    switch (kvp.Value.Type)
                    {
                        case UdfType.Text:
                        case UdfType.Ltext:
                            currentUdf.ValueAsString = dataLayerRecord.GetValueAsString(field);
                            break;
                        case UdfType.Number:
                            currentUdf.ValueAsInteger = dataLayerRecord.GetValueAsInteger(field);
                            break;
                        case UdfType.Decimal:
                            currentUdf.ValueAsDouble = dataLayerRecord.GetValueAsDouble(field);
                            break;
                        case UdfType.Date:
                            currentUdf.ValueAsDateTime = dataLayerRecord.GetValueAsDateTime(field);
                            break;
                        // Any UDF type outside these five aborts the whole read with an exception,
                        // so one unsupported field stops the document from loading.
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    // Read for every UDF whatever its type, from a column named like
                    // U_Region_RELATEDVALUE.
                    currentUdf.RelatedTableDisplayValue = dataLayerRecord.GetValueAsString(field + "_RELATEDVALUE");

                    udfValues.Add(currentUdf);
                }

                // Lines and UDF update requests start as empty lists; Lines is replaced after the
                // record is disposed.
                documentTransportObject = new DocumentTransportObject(request.DatabaseToWorkWith, code, name, request.ObjectType, request.PrimaryKey, number, documentStatus, contactCode, customerRefNumber, postingDate, deliveryDate, documentDate, requiredDate, documentCurrency, remarks,salesEmployeeCode, ownerCode, documentType, shipToAddressCode, shipToAddress, billToAddressCode, billToAddress, discountPercentage, discountAmount, freight, tax, documentTotal, appliedAmount, new List<DocumentLine>(), new List<UdfUpdateRequest>(), udfValues);
            }

            // Runs after the header record has been disposed and opens its own data layer, so the
            // two reads are separate queries.
            GetDocumentLines(apikey, documentTransportObject);

            return documentTransportObject;
        }

        /// <summary>
        /// Reads every row of the document from the matching lines table and assigns the full list
        /// to documentTransportObject.Lines, replacing what was there. Depends on PrimaryKey,
        /// ObjectType and Database already being set, which FillDocumentTransportObject ensures.
        /// </summary>
        private static void GetDocumentLines(string apikey, DocumentTransportObject documentTransportObject)
        {
            var primaryKey = documentTransportObject.PrimaryKey;
            var table = GetLinesTableFromObjectType(documentTransportObject.ObjectType);
            var documentLines = new List<DocumentLine>();

            var sbo = new SqlBuilder();
            sbo.AppendFormat("SELECT");
            sbo.AppendFormat("T0.LineNum                         AS LineNumber,");
            sbo.AppendFormat("T0.ItemCode                        AS ItemCode,");
            sbo.AppendFormat("T0.Dscription                      AS ItemDescription,");
            sbo.AppendFormat("T0.Quantity                        AS Quantity,");
            sbo.AppendFormat("T0.OpenQty                         AS OpenQuantity,");
            sbo.AppendFormat("T0.PriceBefDi                      AS UnitPrice,");
            sbo.AppendFormat("T0.DiscPrcnt                       AS DiscountPercentage,");
            sbo.AppendFormat("T0.AcctCode                        AS GlAccountCode,");
            sbo.AppendFormat("T0.LineStatus                      AS LineStatus,");
            sbo.AppendFormat("T0.Currency                        AS Currency,");
            // Uses VatGroup when it is not null and TaxCode otherwise, so one column serves both
            // kinds of line.
            sbo.AppendFormat("ISNULL(T0.VatGroup,T0.TaxCode)     AS TaxCode,");
            // Same currency rule as the header totals: a non-zero foreign total wins, otherwise
            // the local LineTotal is used.
            sbo.AppendFormat("CASE WHEN T0.TotalFrgn     <> 0    THEN T0.TotalFrgn     ELSE T0.LineTotal     END AS LineTotal");
            sbo.AppendFormat("FROM [{0}].dbo.{1} T0", EscapeIdentifier(documentTransportObject.Database), table);
            sbo.AppendFormat("WHERE T0.DocEntry = @PrimaryKey");
            // Sorting by VisOrder returns the rows in display order, which can differ from LineNum
            // order.
            sbo.AppendFormat("ORDER BY T0.VisOrder");

            var dataLayer = DatabaseFactoryController.GetDataLayer(apikey);
            var dataLayerCommand = new DataLayerCommand(sbo.ToString());
            dataLayerCommand.AddParameter("@PrimaryKey", primaryKey);

            using (IDataLayerReader dataLayerReader = dataLayer.GetRecords(dataLayerCommand))
            {
                foreach (IDataLayerReaderRow dataLayerReaderRow in dataLayerReader.Rows)
                {
                    var documentLine = new DocumentLine();
                    var lineNumber = dataLayerReaderRow.GetValueAsInteger("LineNumber");
                    var itemCode = dataLayerReaderRow.GetValueAsString("ItemCode");
                    var itemDescription = dataLayerReaderRow.GetValueAsString("ItemDescription");
                    var quantity = dataLayerReaderRow.GetValueAsDecimal("Quantity");
                    var openQuantity = dataLayerReaderRow.GetValueAsDecimal("OpenQuantity");
                    var unitPrice = dataLayerReaderRow.GetValueAsDecimal("UnitPrice");
                    var discountPercentage = dataLayerReaderRow.GetValueAsDecimal("DiscountPercentage");
                    var glAccountCode = dataLayerReaderRow.GetValueAsString("GlAccountCode");
                    var lineStatus = dataLayerReaderRow.GetValueAsString("LineStatus");
                    var currency = dataLayerReaderRow.GetValueAsString("Currency");
                    var taxCode = dataLayerReaderRow.GetValueAsString("TaxCode");
                    var lineTotal = dataLayerReaderRow.GetValueAsDecimal("LineTotal");                   

                    documentLine.LineNumber = lineNumber;
                    documentLine.ItemCode = itemCode;
                    documentLine.ItemDescription = itemDescription;
                    documentLine.Quantity = quantity;
                    documentLine.OpenQuantity = openQuantity;
                    documentLine.UnitPrice = unitPrice;
                    documentLine.DiscountPercentage = discountPercentage;
                    documentLine.GlAccountCode = glAccountCode;
                    documentLine.LineCurrency = currency;
                    // Only the code is known here; the second TaxCode argument is left as an empty
                    // string.
                    documentLine.TaxCode = new TaxCode(taxCode, string.Empty);
                    documentLine.LineTotal = lineTotal;
                    

                    // Only O and C are mapped; any other value leaves LineStatus unassigned here.
                    switch (lineStatus.ToUpperInvariant())
                    {
                        case "O":
                        {
                            documentLine.LineStatus = Status.Open;
                            break;
                        }
                        case "C":
                        {
                            documentLine.LineStatus = Status.Closed;
                            break;
                        }
                    }

                    documentLines.Add(documentLine);
                }
            }

            // Assigned even when no rows matched, in which case Lines becomes an empty list.
            documentTransportObject.Lines = documentLines;
        }

        #region Helpers

        /// <summary>
        /// Maps seven document types to their header tables; any other ObjectType returns an empty
        /// string, which callers put into the query without checking.
        /// </summary>
        public static string GetTableFromObjectType(ObjectType objType)
        {
            string tableName = string.Empty;

            switch (objType)
            {
                case ObjectType.Quotation:
                    tableName ="OQUT";
                    break;
                case ObjectType.Order:
                    tableName = "ORDR";
                    break;
                case ObjectType.DeliveryNotes:
                    tableName = "ODLN";
                    break;
                case ObjectType.Invoices:
                    tableName = "OINV";
                    break;
                case ObjectType.PurchaseOrder:
                    tableName = "OPOR";
                    break;
                case ObjectType.PurchaseInvoice:
                    tableName = "OPCH";
                    break;
                case ObjectType.PurchaseQuotation:
                    tableName = "OPQT";
                    break;
            }

            return tableName;
        }

        /// <summary>
        /// Doubles every closing bracket so the name cannot end the [..] delimiter early, e.g.
        /// "Co]A" becomes "Co]]A" and is written as [Co]]A]. Null comes back as null.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            return name == null ? null : name.Replace("]", "]]");
        }
        #endregion
        /// <summary>
        /// Mirrors GetTableFromObjectType for the same seven types, returning the lines table that
        /// goes with each header table; other values give an empty string.
        /// </summary>
        private static string GetLinesTableFromObjectType(ObjectType objType)
        {
            string tableName = string.Empty;

            switch (objType)
            {
                case ObjectType.Quotation:
                    tableName = "QUT1";
                    break;
                case ObjectType.PurchaseQuotation:
                    tableName = "PQT1";
                    break;
                case ObjectType.Order:
                    tableName = "RDR1";
                    break;
                case ObjectType.DeliveryNotes:
                    tableName = "DLN1";
                    break;
                case ObjectType.PurchaseOrder:
                    tableName = "POR1";
                    break;
                case ObjectType.Invoices:
                    tableName = "INV1";
                    break;
                case ObjectType.PurchaseInvoice:
                    tableName = "PCH1";
                    break;
            }

            return tableName;
        }
    }
}
