/*
 * Builds the list of open documents in the OINV table assigned to the caller's sales person, one
 * MyOpenObject per row. GetMyOpenSalesInvoices fetches the backend type and data layer for the API
 * key. It assembles the query with the company database as a bracketed name and binds the user's
 * ids as parameters. It reads each row's columns by alias. Three flags per row tell whether the
 * sales person, the owner and the creating user equal the caller's ids. The method shares no state
 * and returns a fresh list each time.
 */
using System;
using System.Collections.Generic;
using Elderix.Utilities;
using Common.Model;
using SBO.DataAccess;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
    /// <summary>
    /// Provides methods to work with sales invoices.
    /// </summary>
    public static class SalesInvoiceController
    {
        /// <summary>
        /// Gets the open sales invoices of the user's sales person.
        /// </summary>
        /// <param name="apikey">The key used to obtain the data layer.</param>
        /// <param name="database">The company database.</param>
        /// <param name="userIdentificationObject">The identification of the current user.</param>
        /// <returns>Open sales invoices</returns>
        internal static List<MyOpenObject> GetMyOpenSalesInvoices(string apikey, string database, UserIdentificationObject userIdentificationObject)
        {
            List<MyOpenObject> result = new List<MyOpenObject>();

            var factoryType = DatabaseFactoryController.GetFactoryType(apikey);
            // Escapes the database name for bracket quoting by doubling every ], so X]Y is written
            // as [X]]Y]; a null name becomes empty.
            var quotedDatabase = (database ?? string.Empty).Replace("]", "]]");

            SqlBuilder sql = new SqlBuilder();
            // MSSQL backends get a READ UNCOMMITTED prefix, so SQL Server reads without waiting on
            // shared locks and can return uncommitted changes; other backends run the SELECT only.
            if (factoryType == FactoryType.MSSQL)
            {
                sql.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            }
            sql.AppendFormat("SELECT T0.CardCode AS CardCode,");
            sql.AppendFormat("T0.CardName AS CardName,");
            sql.AppendFormat("13 AS ObjType,");
            sql.AppendFormat("T0.DocEntry AS PrimaryKey, ");
            sql.AppendFormat("T0.DocNum AS Number, ");
            sql.AppendFormat("T0.DocDate AS Date, ");
            sql.AppendFormat("T0.DocDueDate AS DueDate, ");
            // Picks DocTotalFC when it is not zero, else DocTotal; for example FC 0 with local
            // 1000 gives 1000, and FC 250 gives 250.
            sql.AppendFormat("CASE WHEN T0.DocTotalFC <> 0 THEN T0.DocTotalFC ELSE T0.DocTotal END AS Amount, ");
            sql.AppendFormat("T0.DocCur AS Currency,");
            sql.AppendFormat("T0.NumAtCard AS Description,");
            sql.AppendFormat("T1.SlpName AS Responsible,");
            // -1 stands in for a null sales person or owner code, giving the integer reads below a
            // value for every row.
            sql.AppendFormat("ISNULL(T0.SlpCode,-1) AS SalesPersonID, ");
            sql.AppendFormat("ISNULL(T0.OwnerCode,-1) AS OwnerId,");
            sql.AppendFormat("T0.UserSign AS UserId,");
            sql.AppendFormat("'' AS Status ");
            sql.AppendFormat("FROM [{0}].dbo.OINV T0 ", quotedDatabase);
            sql.AppendFormat("JOIN [{0}].dbo.OSLP T1 ON T0.SlpCode = T1.SlpCode ", quotedDatabase);
            // The WHERE clause keeps only open rows whose SlpCode equals the bound parameter.
            sql.AppendFormat("WHERE T0.DocStatus = 'O' AND T0.SlpCode = @SalesPersonId");

            var dl = DatabaseFactoryController.GetDataLayer(apikey);
            var dlc = new DataLayerCommand(sql.ToString());
            var salesPersonId = userIdentificationObject.SalesPersonId;
            dlc.AddParameter("@SalesPersonId", salesPersonId);
            var employeeId = userIdentificationObject.EmployeeId;
            dlc.AddParameter("@OwnerId", employeeId);
            var userId = userIdentificationObject.UserId;
            dlc.AddParameter("@UserId", userId);

            using (var reader = dl.GetRecords(dlc))
            {
                foreach (var row in reader.Rows)
                {
                    var objType = (ObjectType)row.GetValueAsInteger("ObjType");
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

                    var isFromMySalesPerson = false;

                    var salesPersonIdInt = row.GetValueAsInteger("SalesPersonID");
                    if (salesPersonIdInt == salesPersonId)
                    {
                        isFromMySalesPerson = true;
                    }

                    var isTransferredByMe = false;

                    var ownerIdInt = row.GetValueAsInteger("OwnerId");
                    if (ownerIdInt == employeeId)
                    {
                        isTransferredByMe = true;
                    }

                    var isCreatedByMe = false;

                    var userIdInt = row.GetValueAsInteger("UserId");
                    // UserSign is compared with the caller's UserId; unlike the two columns above
                    // it has no ISNULL default in the query.
                    if (userId == userIdInt)
                    {
                        isCreatedByMe = true;
                    }

                    result.Add(new MyOpenObject(objType, primaryKey, number, date, dueDate, amount, currency, description, responsible, status, cardCode, cardName, isFromMySalesPerson, isTransferredByMe, isCreatedByMe));
                }
            }
            // The result is empty, not null, if no row matched.
            return result;
        }
    }
}
