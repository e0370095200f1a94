/*
 * Lists the open documents of one purchase table for the current user's sales person and flags how
 * each document relates to that user. The caller passes the table and the object type number, and
 * the apikey selects both the database flavour and the data layer that runs the query. Each row
 * becomes a MyOpenObject carrying three ownership flags.
 */
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Model;
using Microsoft.Practices.ServiceLocation;
using SBO.DataAccess;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;
using System.Collections.Generic;

namespace ServerComponent.Worker.Control
{
    public static class PurchaseController
    {
        /// <summary>
        /// The objType value is written into the SQL as a literal, so every returned row carries
        /// that same ObjType whatever the table holds. The database name is bracket-escaped, but
        /// the table name is inserted as given.
        /// </summary>
        internal static List<MyOpenObject> GetMyOpenPurchaseDocuments(string apikey, string database, UserIdentificationObject userIdentificationObject, int objType, string table)
        {
            database = database?.Replace("]", "]]");
            List<MyOpenObject> myObjects = new List<MyOpenObject>();
            FactoryType factoryType = DatabaseFactoryController.GetFactoryType(apikey);

            SqlBuilder sqlBuilder = new SqlBuilder();
            // The dirty-read isolation statement is added only for MsSql factories, so other
            // database types get a plain SELECT.
            if (factoryType == FactoryType.MsSql)
            {
                sqlBuilder.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            }
            sqlBuilder.AppendFormat("SELECT T0.CardCode AS CardCode,");
            sqlBuilder.AppendFormat("T0.CardName AS CardName,");
            sqlBuilder.AppendFormat("{0} AS ObjType,", objType);
            sqlBuilder.AppendFormat("T0.DocEntry AS PrimaryKey, ");
            sqlBuilder.AppendFormat("T0.DocNum AS Number, ");
            sqlBuilder.AppendFormat("T0.DocDate AS Date, ");
            sqlBuilder.AppendFormat("T0.DocDueDate AS DueDate, ");
            sqlBuilder.AppendFormat("CASE WHEN T0.DocTotalFC <> 0 THEN T0.DocTotalFC ELSE T0.DocTotal END AS Amount, ");
            sqlBuilder.AppendFormat("T0.DocCur AS Currency,");
            sqlBuilder.AppendFormat("T0.NumAtCard AS Description,");
            sqlBuilder.AppendFormat("T1.SlpName AS Responsible,");
            // A NULL SlpCode or OwnerCode becomes -1, so it matches a user id only if that id is
            // also -1.
            sqlBuilder.AppendFormat("ISNULL(T0.SlpCode,-1) AS SalesPersonID, ");
            sqlBuilder.AppendFormat("ISNULL(T0.OwnerCode,-1) AS OwnerId,");
            sqlBuilder.AppendFormat("T0.UserSign AS UserId,");
            sqlBuilder.AppendFormat("'' AS Status ");
            sqlBuilder.AppendFormat("FROM [{0}].dbo.{1} T0 ", database, table);
            // The inner join drops documents whose SlpCode has no OSLP row.
            sqlBuilder.AppendFormat("JOIN [{0}].dbo.OSLP T1 ON T0.SlpCode = T1.SlpCode ", database);
            sqlBuilder.AppendFormat("WHERE T0.DocStatus = 'O' AND T0.SlpCode = @SalesPersonId");

            var connectionInfoProvider = DatabaseFactoryController.GetDataLayer(apikey);

            DataLayerCommand dataLayerCommand = new DataLayerCommand(sqlBuilder.ToString());
            int salesPersonId = userIdentificationObject.SalesPersonId;
            dataLayerCommand.AddParameter("@SalesPersonId", salesPersonId);
            // EmployeeId from the user object is what the OwnerCode column is compared against
            // further down.
            int ownerId = userIdentificationObject.EmployeeId;
            dataLayerCommand.AddParameter("@OwnerId", ownerId);
            int userId = userIdentificationObject.UserId;
            dataLayerCommand.AddParameter("@UserId", userId);
            using (IDataLayerReader reader = connectionInfoProvider.GetRecords(dataLayerCommand))
            {
                foreach (IDataLayerReaderRow row in reader.Rows)
                {
                    ObjectType objectType = (ObjectType)row.GetValueAsInteger("ObjType");
                    int primaryKey = row.GetValueAsInteger("PrimaryKey");
                    int number = row.GetValueAsInteger("Number");
                    System.DateTime date = row.GetValueAsDateTime("Date");
                    System.DateTime dueDate = row.GetValueAsDateTime("DueDate");
                    double amount = row.GetValueAsDouble("Amount");
                    string currency = row.GetValueAsString("Currency");
                    string description = row.GetValueAsString("Description");
                    string responsible = row.GetValueAsString("Responsible");
                    string status = row.GetValueAsString("Status");
                    string cardCode = row.GetValueAsString("CardCode");
                    string cardName = row.GetValueAsString("CardName");
                    bool isMySales = false;
                    int slpCode = row.GetValueAsInteger("SalesPersonID");
                    if (slpCode == salesPersonId)
                    {
                        isMySales = true;
                    }
                    bool isMyOwner = false;
                    // isMyOwner is set when the document owner equals the user's EmployeeId. For
                    // example, OwnerCode NULL reads as -1 and gives false for EmployeeId 7.
                    int ownerCode = row.GetValueAsInteger("OwnerId");
                    if (ownerCode == ownerId)
                    {
                        isMyOwner = true;
                    }
                    bool isMyUser = false;
                    // UserSign is compared to the user's UserId to mark documents this user
                    // created.
                    int userSign = row.GetValueAsInteger("UserId");
                    if (userId == userSign)
                    {
                        isMyUser = true;
                    }
                    myObjects.Add(new MyOpenObject(objectType, primaryKey, number, date, dueDate, amount, currency, description, responsible, status, cardCode, cardName, isMySales, isMyOwner, isMyUser));
                }
            }

            return myObjects;
        }
    }
}
