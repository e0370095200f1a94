/*
 * Returns the open documents of one table whose sales employee matches the caller, each flagged by
 * whether the caller is its sales employee, owner or creator. A single SELECT is composed with the
 * bracket-escaped database name, run on the data layer chosen by the API key, and each row is
 * turned into a MyOpenObject carrying card code and card name.
 */
using System;
using System.Collections.Generic;
using B1Outlook.Server.Model;
using B1Outlook.Shared.Model.Response.Objects;
using Elderix.Utilities;
using B1Connector.Interface.Model;
using B1Connector.Shared.Control;
using SBO.DataAccess;

namespace B1Outlook.Server.Control
{
    public static class PurchaseQuotationController
    {
        /// <summary>
        /// The caller's ids from userIdentificationObject serve twice: as bound parameters and as
        /// comparison values for the three per-row flags. The result keeps database order, since
        /// the query has no ORDER BY.
        /// </summary>
        internal static List<MyOpenObject> GetMyOpenPurchaseQuotations(string apikey, string database, UserIdentificationObject userIdentificationObject)
        {
            var openObjects = new List<MyOpenObject>();

            // Doubling ']' lets the name be wrapped in [ ] safely as one identifier, so Q]R
            // becomes [Q]]R]; a null name is passed on as null.
            database = database == null ? null : database.Replace("]", "]]");

            FactoryType ft = DatabaseFactoryController.GetFactoryType(apikey);

            var sqlBuilder = new SqlBuilder();

            // The isolation-level statement is prepended only for SQL Server.
            if (ft == FactoryType.SqlServer)
            {
                sqlBuilder.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            }

            sqlBuilder.AppendFormat("SELECT T0.CardCode AS CardCode,");
            sqlBuilder.AppendFormat("T0.CardName AS CardName,");
            // A fixed ObjType for every row, later cast to ObjectType.
            sqlBuilder.AppendFormat("540000006 AS ObjType,");
            sqlBuilder.AppendFormat("T0.DocEntry AS PrimaryKey, ");
            sqlBuilder.AppendFormat("T0.DocNum AS Number, ");
            sqlBuilder.AppendFormat("T0.DocDate AS Date, ");
            sqlBuilder.AppendFormat("T0.DocDueDate AS DueDate, ");
            // Foreign-currency total first: DocTotalFC 250 gives 250, while DocTotalFC 0 with
            // DocTotal 700 gives 700.
            sqlBuilder.AppendFormat("CASE WHEN T0.DocTotalFC <> 0 THEN T0.DocTotalFC ELSE T0.DocTotal END AS Amount, ");
            sqlBuilder.AppendFormat("T0.DocCur AS Currency,");
            sqlBuilder.AppendFormat("T0.NumAtCard AS Description,");
            sqlBuilder.AppendFormat("T1.SlpName AS Responsible,");
            // ISNULL turns a missing SlpCode or OwnerCode into -1, so the integer comparisons in
            // the loop have a value to work with.
            sqlBuilder.AppendFormat("ISNULL(T0.SlpCode,-1) AS SalesPersonID, ");
            sqlBuilder.AppendFormat("ISNULL(T0.OwnerCode,-1) AS OwnerId,");
            sqlBuilder.AppendFormat("T0.UserSign AS UserId,");
            sqlBuilder.AppendFormat("'' AS Status ");
            // FROM and JOIN take the database name. The inner JOIN removes quotations whose
            // SlpCode has no OSLP row.
            sqlBuilder.AppendFormat("FROM [{0}].dbo.OPQT T0 ", database);
            sqlBuilder.AppendFormat("JOIN [{0}].dbo.OSLP T1 ON T0.SlpCode = T1.SlpCode ", database);
            // Only open documents (DocStatus 'O') with the caller's sales employee are returned.
            sqlBuilder.AppendFormat("WHERE T0.DocStatus = 'O' AND T0.SlpCode = @SalesPersonId");

            var dl = DatabaseFactoryController.GetDataLayer(apikey);

            var cmd = new DataLayerCommand(sqlBuilder.ToString());

            int salesPersonId = userIdentificationObject.SalesPersonId;
            cmd.AddParameter("@SalesPersonId", salesPersonId);

            int employeeId = userIdentificationObject.EmployeeId;
            cmd.AddParameter("@OwnerId", employeeId);

            int userId = userIdentificationObject.UserId;
            cmd.AddParameter("@UserId", userId);

            using (IDataLayerReader reader = dl.GetRecords(cmd))
            {
                foreach (IDataLayerReaderRow row in reader.Rows)
                {
                    var objectType = (ObjectType)row.GetValueAsInteger("ObjType");
                    int primaryKey = row.GetValueAsInteger("PrimaryKey");
                    int number = row.GetValueAsInteger("Number");
                    DateTime date = row.GetValueAsDateTime("Date");
                    DateTime dueDate = row.GetValueAsDateTime("DueDate");
                    double amount = row.GetValueAsDouble("Amount");
                    string currency = row.GetValueAsString("Currency");
                    string description = row.GetValueAsString("Description");
                    string responsible = row.GetValueAsString("Responsible");
                    string status = row.GetValueAsString("Status");
                    string cardCode = row.GetValueAsString("CardCode");
                    string cardName = row.GetValueAsString("CardName");
                    // The flags are independent, so one row may set all three: SalesPersonID
                    // against SalesPersonId, OwnerId against EmployeeId, and UserSign against
                    // UserId.
                    bool isMine = false;
                    bool isOwner = false;
                    bool isCreator = false;

                    if (row.GetValueAsInteger("SalesPersonID") == salesPersonId)
                    {
                        isMine = true;
                    }

                    if (row.GetValueAsInteger("OwnerId") == employeeId)
                    {
                        isOwner = true;
                    }

                    var rowUserId = row.GetValueAsInteger("UserId");
                    if (userId == rowUserId)
                    {
                        isCreator = true;
                    }

                    openObjects.Add(new MyOpenObject(objectType, primaryKey, number, date, dueDate, amount, currency, description, responsible, status, cardCode, cardName, isMine, isOwner, isCreator));
                }
            }

            return openObjects;
        }
    }
}
