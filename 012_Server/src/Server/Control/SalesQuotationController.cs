/*
 * Returns the open sales quotations from the OQUT table of the given company database that are
 * assigned to the caller's sales person, mapped to MyOpenObject. The SQL is assembled in a
 * SqlBuilder and the user's ids are attached as command parameters. It runs on the data layer
 * chosen by the API key, and every row is checked against those ids to mark responsibility,
 * ownership and authorship.
 */
namespace B1Outlook.Server.Control {
   using System.Collections.Generic;
   using B1Connector.Interface.Model;
   using B1Connector.Shared.Control;
   using B1Outlook.Server.Model;
   using B1Outlook.Shared.Model.Response.Objects;
   using Elderix.Utilities;
   using SBO.DataAccess;

   public static class SalesQuotationController {
      internal static List<MyOpenObject> GetMyOpenSalesQuotations(string apikey, string database, UserIdentificationObject userIdentificationObject) {
         var records = new List<MyOpenObject>();
         var factoryType = DatabaseFactoryController.GetFactoryType(apikey);
         var sqlBuilder = new SqlBuilder();
         // The read-uncommitted line goes only into SQL Server queries; any other factory type
         // gets just the SELECT.
         if (factoryType == FactoryType.SqlServer) {
            sqlBuilder.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
         }
         // Escaping ']' as "]]" stops a name such as "x]y" from closing the brackets early; a null
         // database is treated as "".
         var quotedDatabase = (database ?? string.Empty).Replace("]", "]]");
         sqlBuilder.AppendFormat("SELECT T0.CardCode AS CardCode,");
         sqlBuilder.AppendFormat("T0.CardName AS CardName,");
         // Every row gets this literal as its type, which the loop casts to ObjectType.
         sqlBuilder.AppendFormat("23 AS ObjType,");
         sqlBuilder.AppendFormat("T0.DocEntry AS PrimaryKey, ");
         sqlBuilder.AppendFormat("T0.DocNum AS Number, ");
         sqlBuilder.AppendFormat("T0.DocDate AS Date, ");
         sqlBuilder.AppendFormat("T0.DocDueDate AS DueDate, ");
         // The amount is DocTotal only when DocTotalFC is zero: FC 0 and total 40 gives 40, and FC
         // 12 gives 12.
         sqlBuilder.AppendFormat("CASE WHEN T0.DocTotalFC <> 0 THEN T0.DocTotalFC ELSE T0.DocTotal END AS Amount, ");
         sqlBuilder.AppendFormat("T0.DocCur AS Currency,");
         sqlBuilder.AppendFormat("T0.NumAtCard AS Description,");
         sqlBuilder.AppendFormat("T1.SlpName AS Responsible,");
         // ISNULL turns a missing sales person or owner into -1 instead of null.
         sqlBuilder.AppendFormat("ISNULL(T0.SlpCode,-1) AS SalesPersonID, ");
         sqlBuilder.AppendFormat("ISNULL(T0.OwnerCode,-1) AS OwnerId,");
         sqlBuilder.AppendFormat("T0.UserSign AS UserId,");
         sqlBuilder.AppendFormat("'' AS Status ");
         sqlBuilder.AppendFormat("FROM [{0}].dbo.OQUT T0 ", quotedDatabase);
         // Quotations with no matching sales person in OSLP drop out of this join.
         sqlBuilder.AppendFormat("JOIN [{0}].dbo.OSLP T1 ON T0.SlpCode = T1.SlpCode ", quotedDatabase);
         // The filter keeps only status 'O' rows whose SlpCode equals the caller's sales person
         // id.
         sqlBuilder.AppendFormat("WHERE T0.DocStatus = 'O' AND T0.SlpCode = @SalesPersonId");
         var instance = DatabaseFactoryController.GetDataLayer(apikey);
         var dataLayerCommand = new DataLayerCommand(sqlBuilder.ToString());
         var salesPersonId = userIdentificationObject.SalesPersonId;
         dataLayerCommand.AddParameter("@SalesPersonId", salesPersonId);
         var ownerId = userIdentificationObject.EmployeeId;
         dataLayerCommand.AddParameter("@OwnerId", ownerId);
         var userId = userIdentificationObject.UserId;
         dataLayerCommand.AddParameter("@UserId", userId);
         // All rows are read inside the using block, which disposes the reader when the loop ends.
         using (var reader = instance.GetRecords(dataLayerCommand)) {
            foreach (var row in reader.Rows) {
               var objType = (ObjectType)(row.GetValueAsInteger("ObjType"));
               var primaryKey = row.GetValueAsInteger("PrimaryKey");
               var number = row.GetValueAsInteger("Number");
               var date = row.GetValueAsDateTime("Date");
               var dueDate = row.GetValueAsDateTime("DueDate");
               var amount = row.GetValueAsDouble("Amount");
               var currency = row.GetValueAsString("Currency");
               var description = row.GetValueAsString("Description");
               var responsible = row.GetValueAsString("Responsible");
               var status = row.GetValueAsString("Status");
               var cardCode = row.GetValueAsString("CardCode");
               var cardName = row.GetValueAsString("CardName");

               // The flags compare the row's SalesPersonID, OwnerId and UserId with the caller's
               // sales person, employee and user ids, so a row UserId of 3 for user 3 sets
               // isLoggedInUser.
               var isResponsible = false;
               var salesPersonIdResponse = row.GetValueAsInteger("SalesPersonID");
               if (salesPersonIdResponse == salesPersonId) {
                  isResponsible = true;
               }
               var isOwner = false;
               var ownerIdResponse = row.GetValueAsInteger("OwnerId");
               if (ownerIdResponse == ownerId) {
                  isOwner = true;
               }
               var isLoggedInUser = false;
               var loggedInUserId = row.GetValueAsInteger("UserId");
               if (userId == loggedInUserId) {
                  isLoggedInUser = true;
               }
               records.Add(new MyOpenObject(objType, primaryKey, number, date, dueDate, amount, currency, description, responsible, status, cardCode, cardName, isResponsible, isOwner, isLoggedInUser));
            }
         }
         return records;
      }
   }
}
