/*
 * Reads sales and purchase documents from a company database for the Outlook plugin server.
 * GetBpDocuments lists the header rows of one document type for one business partner. For the
 * Document transfer type, GetDocument fills the caller's transport object through
 * FillDocumentTransportObject, which reads the header and user-defined fields and then calls
 * GetDocumentLines for the rows. GetTableFromObjectType and GetLinesTableFromObjectType map a
 * document type to its header and line table. Each query targets a database named by the request,
 * with that name wrapped in brackets and only key values passed as parameters.
 */
using System;
using System.Collections.Generic;
using Elderix.Utilities;
using B1Connector.Shared.Control;
using B1Outlook.Shared.Model;
using B1Outlook.Shared.Model.Request.Objects;
using B1Outlook.Shared.Model.Response.Objects;
using B1Outlook.Shared.Model.Shared;
using SBO.DataAccess;

namespace B1Outlook.Server.Control
{
   /// <summary>
   /// Holds no state. Each method opens its own data layer from the API key, so the public methods
   /// can be called in any order.
   /// </summary>
   public static class DocumentController
   {
      /// <summary>
      /// Returns one B1Document per header row of request.ObjectType whose CardCode equals
      /// request.CardCode, each tagged with that object type and with its last two text fields left
      /// empty. A partner with no documents gets an empty list inside the response.
      /// </summary>
      public static BpDocumentsResponse GetBpDocuments(string apikey, BpDocumentsRequest request)
      {
         var docs = new List<B1Document>();

         var tableName = GetTableFromObjectType(request.ObjectType);
         var dataLayer = DatabaseFactoryController.GetDataLayer(apikey);

         var sql = new SqlBuilder();
         sql.AppendFormat("SELECT T0.DocEntry AS PrimaryKey, T0.DocNum AS Number, T0.DocDate AS Date, T0.DocDueDate AS DueDate, T0.NumAtCard AS Description");
         // Closing brackets in the database name are doubled so the name stays inside the
         // bracketed identifier, and a null name becomes an empty one. The table name comes from
         // the fixed mapping, not from the request.
         sql.AppendFormat("FROM [{0}].dbo.{1} T0", (request.DataBase ?? string.Empty).Replace("]", "]]"), tableName);
         // The card code is bound as a parameter rather than formatted into the statement text.
         sql.AppendFormat("WHERE T0.CardCode = @CardCode");

         var command = new DataLayerCommand(sql.ToString());
         command.AddParameter("@CardCode", request.CardCode);
         using (var records = dataLayer.GetRecords(command))
         {
            foreach (var record in records.Rows)
            {
               var docEntry = record.GetValueAsInteger("PrimaryKey");
               var docNum = record.GetValueAsInteger("Number");
               var docDate = record.GetValueAsDateTime("Date");
               var dueDate = record.GetValueAsDateTime("DueDate");
               var description = record.GetValueAsString("Description");
               docs.Add(new B1Document(request.ObjectType, docEntry, docNum, docDate, dueDate, description, string.Empty, string.Empty));
            }
         }

         return new BpDocumentsResponse(docs);
      }

      /// <summary>
      /// Only TransferDataType.Document fills the response. For Attachment, Udf or any other value,
      /// the response comes back with its transport object as the constructor left it.
      /// </summary>
      public static HandleDocumentResponse GetDocument(string apikey, HandleDocumentRequest request)
      {
         var response = new HandleDocumentResponse();
         switch (request.TransferDataType)
         {
            case TransferDataType.Document:
               response.DocumentTransportObject = FillDocumentTransportObject(apikey, request);
               break;
            case TransferDataType.Attachment:
               break;
            case TransferDataType.Udf:
               break;
         }

         return response;
      }

      /// <summary>
      /// Fills the request's own transport object in place and returns that same instance, so the
      /// caller's object changes too. PrimaryKey and ObjectType must be set on entry, because they
      /// choose the row and the table.
      /// </summary>
      private static DocumentTransportObject FillDocumentTransportObject(string apikey, HandleDocumentRequest request)
      {
         var documentTransportObject = request.DocumentTransportObject;
         var docEntry = documentTransportObject.PrimaryKey;
         var tableName = GetTableFromObjectType(documentTransportObject.ObjectType);

         // Guarantees a non-null UDF list even when no header row is found, since the list is only
         // replaced inside the row loop.
         if (documentTransportObject.UdfValues == null)
         {
            documentTransportObject.UdfValues = new List<UdfValue>();
         }

         var dataLayer = DatabaseFactoryController.GetDataLayer(apikey);
         // Starts empty. The UDF SQL call below is the only thing that can add entries before the
         // row loop, and each entry later names the U_ columns read from the record.
         var udfDic = new Dictionary<string, UdfValue>();
         // UDF columns are looked up with request.Database, while the FROM clause below uses the
         // transport object's DataBase, so both must name the same company for the columns to line
         // up. The T0 alias passed here must match the alias used in the FROM clause.
         var udfSql = UdfController.GetUdfSqlForDbAndTable(dataLayer, request.Database, tableName, udfDic, false, "T0");

         var sql = new SqlBuilder();
         sql.AppendFormat("SELECT ");
         // The UDF column text goes straight after SELECT, ahead of the fixed columns.
         sql.AppendFormat(udfSql);
         sql.AppendFormat("T0.CardCode           AS Code,");
         sql.AppendFormat("T0.CardName           AS Name,");
         sql.AppendFormat("T0.DocEntry           AS PrimaryKey,");
         sql.AppendFormat("T0.DocNum             AS Number,");
         sql.AppendFormat("T0.DocStatus          AS Status,");
         sql.AppendFormat("T0.CntctCode          AS ContactCode,");
         sql.AppendFormat("T0.NumAtCard          AS CustomerRefNumber,");
         sql.AppendFormat("T0.DocCur		        AS DocumentCurrency,");
         sql.AppendFormat("T0.DocDate            AS PostingDate,");
         sql.AppendFormat("T0.DocDueDate         AS DeliveryDate,");
         sql.AppendFormat("T0.TaxDate            AS DocumentDate,");
         sql.AppendFormat("T0.ReqDate		    AS RequiredDate,");
         sql.AppendFormat("T0.Comments           AS Remarks,");
         sql.AppendFormat("T0.SlpCode            AS SalesEmployeeCode,");
         sql.AppendFormat("T0.OwnerCode          AS OwnerCode,");
         sql.AppendFormat("T0.DiscPrcnt          AS DiscountPercentage,");
         sql.AppendFormat("T0.DocType            AS ItemOrService,");
         sql.AppendFormat("T0.ShipToCode         AS ShipToAddressCode,");
         sql.AppendFormat("T0.Address2           AS ShipToAddress,");
         sql.AppendFormat("T0.PayToCode          AS BillToAddressCode,");
         sql.AppendFormat("T0.Address            AS BillToAddress,");
         // Each CASE prefers the foreign-currency amount and falls back to the local one only when
         // the foreign value is zero. For example, VatSumFC 0 and VatSum 19 give Tax 19, while
         // VatSumFC 5 gives Tax 5.
         sql.AppendFormat("CASE WHEN T0.VatSumFC         <> 0     THEN T0.VatSumFC       ELSE T0.VatSum          END AS Tax,");
         sql.AppendFormat("CASE WHEN T0.DiscSumFC        <> 0     THEN T0.DiscSumFC      ELSE T0.DiscSum         END AS DiscountAmount,");
         sql.AppendFormat("CASE WHEN T0.TotalExpFC       <> 0     THEN T0.TotalExpFC     ELSE T0.TotalExpns      END AS Freight,");
         sql.AppendFormat("CASE WHEN T0.DocTotalFC       <> 0     THEN T0.DocTotalFC     ELSE T0.DocTotal        END AS DocumentTotal,");
         sql.AppendFormat("CASE WHEN T0.PaidSumFc        <> 0     THEN T0.PaidSumFc      ELSE T0.PaidSum         END AS AppliedAmount");
         sql.AppendFormat("FROM [{0}].dbo.{1} T0", (documentTransportObject.DataBase ?? string.Empty).Replace("]", "]]"), tableName);
         sql.AppendFormat("WHERE T0.DocEntry = @PrimaryKey");

         var command = new DataLayerCommand(sql.ToString());
         command.AddParameter("@PrimaryKey", docEntry);
         using (var records = dataLayer.GetRecords(command))
         {
            // Every row overwrites the same object, so if several rows came back the last one
            // would win. With no rows, the object keeps what the caller sent, and the lines are
            // still loaded afterwards.
            foreach (var record in records.Rows)
            {
               var cardCode = record.GetValueAsString("Code");
               var cardName = record.GetValueAsString("Name");
               var primaryKey = record.GetValueAsInteger("PrimaryKey");
               var number = record.GetValueAsInteger("Number");
               var documentCurrency = record.GetValueAsString("DocumentCurrency");
               var status = record.GetValueAsString("Status");
               var contactCode = record.GetValueAsInteger("ContactCode");
               var customerRefNumber = record.GetValueAsString("CustomerRefNumber");
               var postingDate = record.GetValueAsDateTime("PostingDate");
               var deliveryDate = record.GetValueAsDateTime("DeliveryDate");
               var documentDate = record.GetValueAsDateTime("DocumentDate");
               var requiredDate = record.GetValueAsDateTime("RequiredDate");
               var remarks = record.GetValueAsString("Remarks");
               var salesEmpCode = record.GetValueAsInteger("SalesEmployeeCode");
               var ownerCode = record.GetValueAsInteger("OwnerCode");
               var discountPercentage = record.GetValueAsDecimal("DiscountPercentage");
               var itemOrService = record.GetValueAsString("ItemOrService");
               var shipToAddressCode = record.GetValueAsString("ShipToAddressCode");
               var shipToAddress = record.GetValueAsString("ShipToAddress");
               var billToAddressCode = record.GetValueAsString("BillToAddressCode");
               var billToAddress = record.GetValueAsString("BillToAddress");
               var tax = record.GetValueAsDecimal("Tax");
               var discountAmount = record.GetValueAsDecimal("DiscountAmount");
               var freight = record.GetValueAsDecimal("Freight");
               var documentTotal = record.GetValueAsDecimal("DocumentTotal");
               var appliedAmount = record.GetValueAsDecimal("AppliedAmount");

               documentTransportObject.CardCode = cardCode;
               documentTransportObject.CardName = cardName;
               documentTransportObject.PrimaryKey = primaryKey;
               documentTransportObject.Number = number;
               documentTransportObject.DocumentCurrency = documentCurrency;
               // Only O and C, in either case, are mapped. Any other code leaves Status as it
               // arrived on the request.
               switch (status.ToUpperInvariant())
               {
                  case "O":
                     documentTransportObject.Status = Status.Open;
                     break;
                  case "C":
                     documentTransportObject.Status = Status.Closed;
                     break;
               }
               documentTransportObject.ContactCode = contactCode;
               documentTransportObject.CustomerRefNumber = customerRefNumber;
               documentTransportObject.PostingDate = postingDate;
               documentTransportObject.DeliveryDate = deliveryDate;
               documentTransportObject.DocumentDate = documentDate;
               documentTransportObject.RequiredDate = requiredDate;
               documentTransportObject.Remarks = remarks;
               documentTransportObject.SalesEmployeeCode = salesEmpCode;
               documentTransportObject.OwnerCode = ownerCode;
               switch (itemOrService.ToUpperInvariant())
               {
                  case "I":
                     documentTransportObject.ItemOrService = ItemOrService.Item;
                     break;
                  case "S":
                     documentTransportObject.ItemOrService = ItemOrService.Service;
                     break;
               }
               documentTransportObject.ShipToAddressCode = shipToAddressCode;
               documentTransportObject.ShipToAddress = shipToAddress;
               documentTransportObject.BillToAddressCode = billToAddressCode;
               documentTransportObject.BillToAddress = billToAddress;
               documentTransportObject.DiscountPercentage = discountPercentage;
               documentTransportObject.DiscountAmount = discountAmount;
               documentTransportObject.Freight = freight;
               documentTransportObject.Tax = tax;
               documentTransportObject.TotalPaymentDue = documentTotal;
               documentTransportObject.AppliedAmount = appliedAmount;
               // Derived rather than read: a total of 100 with 40 applied gives a balance of 60.
               // Each input went through its own CASE, so each is the foreign amount whenever that
               // amount is nonzero.
               documentTransportObject.BalanceDue = documentTotal - appliedAmount;

               // A fresh list per row replaces the list set before the query.
               var udfValues = new List<UdfValue>();
               foreach (var udfKeyValue in udfDic)
               {
                  // Each value starts from a Clone of the UDF definition in udfDic and is then
                  // given the value read from the column named U_ plus the alias.
                  var udf = udfKeyValue.Value.Clone();
                  var fieldAlias = "U_" + udfKeyValue.Value.Alias;
                  switch (udfKeyValue.Value.Type)
                  {
                     case UdfType.Alpha:
                     case UdfType.Memo:
                        udf.ValueAsString = record.GetValueAsString(fieldAlias);
                        break;
                     case UdfType.Integer:
                        udf.ValueAsInteger = record.GetValueAsInteger(fieldAlias);
                        break;
                     case UdfType.Float:
                        udf.ValueAsDouble = record.GetValueAsDouble(fieldAlias);
                        break;
                     case UdfType.Date:
                        udf.ValueAsDateTime = record.GetValueAsDateTime(fieldAlias);
                        break;
                     // A UDF type other than Alpha, Memo, Integer, Float or Date aborts the whole
                     // read with ArgumentOutOfRangeException.
                     default:
                        throw new ArgumentOutOfRangeException();
                  }
                  // For every field, whatever its type, the linked-table display value is read
                  // from a second column named after the field with _RELATEDVALUE appended.
                  udf.RelatedTableDisplayValue = record.GetValueAsString(fieldAlias + "_RELATEDVALUE");
                  udfValues.Add(udf);
               }
               documentTransportObject.UdfValues = udfValues;
            }
         }

         // Runs after the header query and uses the PrimaryKey and DataBase now on the object, so
         // the lines are read for the same document the header came from.
         GetDocumentLines(apikey, documentTransportObject);

         return documentTransportObject;
      }

      /// <summary>
      /// Replaces documentTransportObject.Lines with one DocumentLine per row of the line table for
      /// the document's DocEntry. No rows give an empty list.
      /// </summary>
      private static void GetDocumentLines(string apikey, DocumentTransportObject documentTransportObject)
      {
         var docEntry = documentTransportObject.PrimaryKey;
         var tableName = GetLinesTableFromObjectType(documentTransportObject.ObjectType);
         var documentTransportObjectLines = new List<DocumentLine>();

         var sql = new SqlBuilder();
         sql.AppendFormat("SELECT");
         sql.AppendFormat("T0.LineNum                         AS LineNumber,");
         sql.AppendFormat("T0.ItemCode                        AS ItemCode,");
         sql.AppendFormat("T0.Dscription                      AS ItemDescription,");
         sql.AppendFormat("T0.Quantity                        AS Quantity,");
         sql.AppendFormat("T0.OpenQty                         AS OpenQuantity,");
         sql.AppendFormat("T0.PriceBefDi                      AS UnitPrice,");
         sql.AppendFormat("T0.DiscPrcnt                       AS DiscountPercentage,");
         sql.AppendFormat("T0.AcctCode                        AS GlAccountCode,");
         sql.AppendFormat("T0.LineStatus                      AS LineStatus,");
         sql.AppendFormat("T0.Currency                        AS Currency,");
         // ISNULL uses VatGroup and falls back to TaxCode only when VatGroup is null.
         sql.AppendFormat("ISNULL(T0.VatGroup,T0.TaxCode)     AS TaxCode,");
         // Same fallback as the header totals: the foreign line total unless it is zero, otherwise
         // the local one.
         sql.AppendFormat("CASE WHEN T0.TotalFrgn     <> 0    THEN T0.TotalFrgn     ELSE T0.LineTotal     END AS LineTotal");
         sql.AppendFormat("FROM [{0}].dbo.{1} T0", (documentTransportObject.DataBase ?? string.Empty).Replace("]", "]]"), tableName);
         sql.AppendFormat("WHERE T0.DocEntry = @PrimaryKey");
         // VisOrder sets the list order, which can differ from LineNum; LineNum is still kept as
         // LineNumber.
         sql.AppendFormat("ORDER BY T0.VisOrder");

         var dataLayer = DatabaseFactoryController.GetDataLayer(apikey);
         var command = new DataLayerCommand(sql.ToString());
         command.AddParameter("@PrimaryKey", docEntry);

         using (var records = dataLayer.GetRecords(command))
         {
            foreach (var record in records.Rows)
            {
               var documentTransportObjectLine = new DocumentLine();

               var lineNum = record.GetValueAsInteger("LineNumber");
               var itemCode = record.GetValueAsString("ItemCode");
               var description = record.GetValueAsString("ItemDescription");
               var quantity = record.GetValueAsDecimal("Quantity");
               var openQuantity = record.GetValueAsDecimal("OpenQuantity");
               var unitPrice = record.GetValueAsDecimal("UnitPrice");
               var discountPercentage = record.GetValueAsDecimal("DiscountPercentage");
               var glAccount = record.GetValueAsString("GlAccountCode");
               var lineStatus = record.GetValueAsString("LineStatus");
               var lineCurrency = record.GetValueAsString("Currency");
               var taxCode = record.GetValueAsString("TaxCode");
               var lineTotal = record.GetValueAsDecimal("LineTotal");

               documentTransportObjectLine.LineNumber = lineNum;
               documentTransportObjectLine.ItemCode = itemCode;
               documentTransportObjectLine.ItemDescription = description;
               documentTransportObjectLine.Quantity = quantity;
               documentTransportObjectLine.OpenQuantity = openQuantity;
               documentTransportObjectLine.UnitPrice = unitPrice;
               documentTransportObjectLine.DiscountPercentage = discountPercentage;
               documentTransportObjectLine.GlAccountCode = glAccount;
               documentTransportObjectLine.LineCurrency = lineCurrency;
               // Only the code is read here, so the second TaxCode argument is left empty.
               documentTransportObjectLine.TaxCode = new TaxCode(taxCode, string.Empty);
               documentTransportObjectLine.LineTotal = lineTotal;
               // O and C map to Open and Closed. Any other line status leaves the new line's
               // default value.
               switch (lineStatus.ToUpperInvariant())
               {
                  case "O":
                     documentTransportObjectLine.LineStatus = Status.Open;
                     break;
                  case "C":
                     documentTransportObjectLine.LineStatus = Status.Closed;
                     break;
               }
               documentTransportObjectLines.Add(documentTransportObjectLine);
            }
         }

         documentTransportObject.Lines = documentTransportObjectLines;
      }

      /// <summary>
      /// Maps each of the seven listed document types to its header table. Any other type returns
      /// string.Empty.
      /// </summary>
      public static string GetTableFromObjectType(ObjectType objType)
      {
         var tableName = string.Empty;
         switch (objType)
         {
            case ObjectType.Quotation:
               tableName = "OQUT";
               break;
            case ObjectType.SalesOrder:
               tableName = "ORDR";
               break;
            case ObjectType.Invoice:
               tableName = "OINV";
               break;
            case ObjectType.PurchaseOrder:
               tableName = "OPOR";
               break;
            case ObjectType.PurchaseInvoice:
               tableName = "OPCH";
               break;
            case ObjectType.DeliveryNote:
               tableName = "ODLN";
               break;
            case ObjectType.PurchaseQuotation:
               tableName = "OPQT";
               break;
            default:
               break;
         }

         return tableName;
      }

      /// <summary>
      /// Line-table counterpart of GetTableFromObjectType. Both switches list the same seven types,
      /// so a document's header and lines come from matching tables.
      /// </summary>
      private static string GetLinesTableFromObjectType(ObjectType objType)
      {
         var tableName = string.Empty;
         switch (objType)
         {
            case ObjectType.Quotation:
               tableName = "QUT1";
               break;
            case ObjectType.SalesOrder:
               tableName = "RDR1";
               break;
            case ObjectType.Invoice:
               tableName = "INV1";
               break;
            case ObjectType.PurchaseOrder:
               tableName = "POR1";
               break;
            case ObjectType.PurchaseInvoice:
               tableName = "PCH1";
               break;
            case ObjectType.DeliveryNote:
               tableName = "DLN1";
               break;
            case ObjectType.PurchaseQuotation:
               tableName = "PQT1";
               break;
            default:
               break;
         }

         return tableName;
      }
   }
}
