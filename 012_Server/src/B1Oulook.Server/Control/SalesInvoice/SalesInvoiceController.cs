/*
 * Lists the open sales invoices in the given company database whose sales person is the caller's,
 * and turns each row into a MyOpenObject. The database name is put into bracketed identifiers in
 * the SQL text, while the caller's identifiers go in as command parameters. The API key picks both
 * the factory type and the data layer that runs the query. Each result is flagged as to whether
 * the caller is its sales person, owner or creator.
 */
using System;
using System.Collections.Generic;

using B1Connector.Interface;
using B1Connector.Interface.Model;
using B1Connector.Shared.Control;
using B1Outlook.Server.Control;
using B1Outlook.Server.Model;
using B1Outlook.Shared.Model.Response.Objects;
using Elderix.Utilities;

using SBO.DataAccess;

namespace B1Outlook.Server.Control {
    public static class SalesInvoiceController {
        internal static List<MyOpenObject> GetMyOpenSalesInvoices(string apikey, string database, UserIdentificationObject userIdentificationObject) {
            var myOpenObjects = new List<MyOpenObject>();

            var factoryType = DatabaseFactoryController.GetFactoryType(apikey);

            // Doubling each closing bracket keeps the name inside its bracketed identifier, so
            // "a]b" becomes "a]]b". A null name stays null.
            var escapedDatabase = database == null ? null : database.Replace("]", "]]");

            var sqlBuilder = new SqlBuilder();
            // This statement is added only for the HANA factory type. Other types get the SELECT
            // on its own.
            if (factoryType == FactoryType.HANA) {
                sqlBuilder.AppendFormat(@"SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            }
            sqlBuilder.AppendFormat(@"SELECT T0.CardCode AS CardCode,");
            sqlBuilder.AppendFormat(@"T0.CardName AS CardName,");
            sqlBuilder.AppendFormat(@"13 AS ObjType,");
            sqlBuilder.AppendFormat(@"T0.DocEntry AS PrimaryKey, ");
            sqlBuilder.AppendFormat(@"T0.DocNum AS Number, ");
            sqlBuilder.AppendFormat(@"T0.DocDate AS Date, ");
            sqlBuilder.AppendFormat(@"T0.DocDueDate AS DueDate, ");
            // Uses the foreign-currency total when it is non-zero, and the local total otherwise.
            // For example, DocTotalFC 0 and DocTotal 500 give an Amount of 500.
            sqlBuilder.AppendFormat(@"CASE WHEN T0.DocTotalFC <> 0 THEN T0.DocTotalFC ELSE T0.DocTotal END AS Amount, ");
            sqlBuilder.AppendFormat(@"T0.DocCur AS Currency,");
            sqlBuilder.AppendFormat(@"T0.NumAtCard AS Description,");
            sqlBuilder.AppendFormat(@"T1.SlpName AS Responsible,");
            // ISNULL turns a null code into -1, so the integer read and the comparisons below get
            // a number rather than null.
            sqlBuilder.AppendFormat(@"ISNULL(T0.SlpCode,-1) AS SalesPersonID, ");
            sqlBuilder.AppendFormat(@"ISNULL(T0.OwnerCode,-1) AS OwnerId,");
            sqlBuilder.AppendFormat(@"T0.UserSign AS UserId,");
            // Status is always an empty string for these rows.
            sqlBuilder.AppendFormat(@"'' AS Status ");
            sqlBuilder.AppendFormat(@"FROM [{0}].dbo.OINV T0 ", escapedDatabase);
            // With an inner join, an invoice whose SlpCode has no matching OSLP row is left out of
            // the result.
            sqlBuilder.AppendFormat(@"JOIN [{0}].dbo.OSLP T1 ON T0.SlpCode = T1.SlpCode ", escapedDatabase);
            sqlBuilder.AppendFormat(@"WHERE T0.DocStatus = 'O' AND T0.SlpCode = @SalesPersonId");

            var factory = DatabaseFactoryController.GetDataLayer(apikey);

            var dataLayerCommand = new DataLayerCommand(sqlBuilder.ToString());
            // The sales person id filters the query and is also compared with each row below.
            var salesPersonId = userIdentificationObject.SalesPersonId;
            dataLayerCommand.AddParameter("@SalesPersonId", salesPersonId);
            var ownerId = userIdentificationObject.EmployeeId;
            dataLayerCommand.AddParameter("@OwnerId", ownerId);
            var userId = userIdentificationObject.UserId;
            dataLayerCommand.AddParameter("@UserId", userId);

            // The using block disposes the reader once the rows are read, even if mapping a row
            // throws.
            using (var dataLayerReader = factory.GetRecords(dataLayerCommand)) {
                foreach (var dataLayerReaderRow in dataLayerReader.Rows) {
                    // ObjType is the constant 13 from the SELECT, cast to ObjectType.
                    var objectType = (ObjectType)dataLayerReaderRow.GetValueAsInteger("ObjType");
                    var primaryKey = dataLayerReaderRow.GetValueAsInteger("PrimaryKey");
                    var number = dataLayerReaderRow.GetValueAsInteger("Number");
                    var date = dataLayerReaderRow.GetValueAsDateTime("Date");
                    var dueDate = dataLayerReaderRow.GetValueAsDateTime("DueDate");
                    var amount = dataLayerReaderRow.GetValueAsDouble("Amount");
                    var currency = dataLayerReaderRow.GetValueAsString("Currency");
                    var description = dataLayerReaderRow.GetValueAsString("Description");
                    var responsible = dataLayerReaderRow.GetValueAsString("Responsible");
                    var status = dataLayerReaderRow.GetValueAsString("Status");
                    var customerId = dataLayerReaderRow.GetValueAsString("CardCode");
                    var customerName = dataLayerReaderRow.GetValueAsString("CardName");
                    var isResponsible = false;
                    // The three flags are set independently of one another, so one invoice can
                    // have more than one set.
                    if(dataLayerReaderRow.GetValueAsInteger("SalesPersonID") == salesPersonId) {
                        isResponsible = true;
                    }
                    var isOwner = false;
                    if(dataLayerReaderRow.GetValueAsInteger("OwnerId") == ownerId) {
                        isOwner = true;
                    }
                    var isCreator = false;
                    var creatorUserId = dataLayerReaderRow.GetValueAsInteger("UserId");
                    if(userId == creatorUserId) {
                        isCreator = true;
                    }
                    var myOpenObject = new MyOpenObject(objectType, primaryKey, number, date, dueDate, amount, currency, description, responsible, status, customerId, customerName, isResponsible, isOwner, isCreator);
                    myOpenObjects.Add(myOpenObject);
                }
            }

            // If no invoice matches, this returns an empty list rather than null.
            return myOpenObjects;
        }
    }
}
