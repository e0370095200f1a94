/*
 * Gathers a user's open to-do items across several kinds of business object with a single UNION
 * ALL query. GetMyDataTodoItems picks the parts the filter asks for, binds the end date and the
 * user, sales person and employee ids once for all of them, and maps each result row to a
 * MyDataTodoItem. Every part must return eight columns in the same order as GetDummySql, because a
 * union takes its column names from its first select.
 */
using System;
using System.Collections.Generic;
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Model;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;

namespace ServerComponent.Worker.Control
{
    public static class MyDataTodoItemsRequestController
    {
        public static List<MyDataTodoItem> GetMyDataTodoItems(string apiKey, string database, UserIdentificationObject userIdentificationObject, DateTime toDate, FeatureRequestFilter filter)
        {
            var responseList = new List<MyDataTodoItem>();
            var factoryType = DatabaseFactoryController.GetFactoryType(apiKey);
            var b = new SqlBuilder();
            // Only the Sap factory type gets the isolation-level statement prepended, so that read
            // does not wait on uncommitted writes.
            if (factoryType == FactoryType.Sap)
            {
                b.AppendFormat(@"SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            }

            // The dummy SQL is used to ensure no error occurs due to missing rows in all of the other SQL's
            b.AppendFormat(GetDummySql());

            // Every later part starts with UNION ALL, so the dummy select also gives them a first
            // select to attach to. When no filter flag is set, the dummy select is the whole
            // query.
            if (filter.Activities)
            {
                b.AppendFormat(@"UNION ALL " + GetActivitySql(database));
            }
            if (filter.SalesOpportunities)
            {
                b.AppendFormat(@"UNION ALL " + GetOpportunitySql(database));
            }
            if (filter.ArQuotations)
            {
                b.AppendFormat(@"UNION ALL " + GetDocumentSql(database, "OQUT"));
            }
            if (filter.ApQuotations)
            {
                b.AppendFormat(@"UNION ALL " + GetDocumentSql(database, "OPQT"));
            }
            if (filter.ApOrders)
            {
                b.AppendFormat(@"UNION ALL " + GetDocumentSql(database, "OPOR"));
            }
            if (filter.ServiceCalls)
            {
                b.AppendFormat(@"UNION ALL " + GetServiceCallSql(database));
            }

            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var cmd = new SBO.DataAccess.DataLayerCommand(b.ToString());
            // All four parameters are bound no matter which parts are present. The end date is
            // passed at midnight.
            cmd.AddParameter("@EndDate", toDate, SBO.DataAccess.DateTimeParameterOptions.AtMidnight);
            cmd.AddParameter("@UserSign", userIdentificationObject.UserId);
            cmd.AddParameter("@Slpcode", userIdentificationObject.SalesPersonId);
            cmd.AddParameter("@EmpId", userIdentificationObject.EmployeeId);
            using (var reader = dataLayer.GetRecords(cmd))
            {
                foreach (var row in reader.Rows)
                {
                    // The names ObjType, PrimaryKey, DueDate and the rest come from the dummy
                    // select. Aliases in later parts, such as ObjectType or Date in the activity
                    // query, do not change them.
                    var type = (ObjectType)row.GetValueAsInteger("ObjType");
                    if (type == ObjectType.Dummy)
                    {
                        continue; // Skipping the dummy data!
                    }

                    var docEntry = row.GetValueAsString("PrimaryKey");
                    var number = row.GetValueAsString("Number");
                    var dueDate = row.GetValueAsDateTime("DueDate");
                    var description = row.GetValueAsString("Description");
                    var cardCode = row.GetValueAsString("CardCode");
                    var cardName = row.GetValueAsString("CardName");
                    var amount = row.GetValueAsDecimal("Amount");
                    responseList.Add(new MyDataTodoItem(docEntry, number, type, dueDate, description, amount, cardCode, cardName));
                }
            }

            return responseList;
        }

        /// <summary>
        /// Doubles each closing bracket so the database name stays inside its [ ]; a null name
        /// yields null.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            return name?.Replace("]", "]]");
        }

        /// <summary>
        /// Selects service calls assigned to the user directly or through membership of the call's
        /// queue, created on or before the end date, with a status other than -1. The subject fills
        /// the description, and the amount is always zero.
        /// </summary>
        private static string GetServiceCallSql(string database)
        {
            var b = new SqlBuilder();
            b.AppendFormat(@"SELECT ");
            b.AppendFormat(@"T0.objType,");
            // Keys are cast to text so they line up with the dummy's '0' literals in the union.
            b.AppendFormat(@"CAST(T0.callID AS NVARCHAR(254)),");
            b.AppendFormat(@"CAST(T0.DocNum AS NVARCHAR(254)),");
            b.AppendFormat(@"T0.createDate,");
            b.AppendFormat(@"T0.customer,");
            b.AppendFormat(@"T0.custmrName,");
            b.AppendFormat(@"T0.subject,");
            b.AppendFormat(@"0.0");
            b.AppendFormat(@"FROM [{0}].dbo.OSCL T0", EscapeIdentifier(database));
            b.AppendFormat(@"WHERE (T0.assignee = @UserSign OR @UserSign IN (SELECT TS0.member FROM [{0}].dbo.QUE1 TS0 WHERE TS0.queueID = T0.Queue))", EscapeIdentifier(database));
            b.AppendFormat(@"AND T0.createDate <= @EndDate");
            b.AppendFormat(@"AND T0.status <> -1");
            return b.ToString();
        }

        /// <summary>
        /// Produces a placeholder row in the shared eight-column layout; its aliases are the names
        /// the reader looks up.
        /// </summary>
        private static string GetDummySql()
        {
            var b = new SqlBuilder();
            b.AppendFormat(@"SELECT");
            b.AppendFormat(@"'-999' AS ObjType,");
            b.AppendFormat(@"'0' AS PrimaryKey,");
            b.AppendFormat(@"'0' AS Number,");
            b.AppendFormat(@"NULL AS DueDate,");
            b.AppendFormat(@"NULL AS CardCode,");
            b.AppendFormat(@"NULL AS CardName,");
            b.AppendFormat(@"NULL AS Description,");
            b.AppendFormat(@"0.0 AS Amount");
            return b.ToString();
        }

        /// <summary>
        /// Selects activities attended by the user or the employee whose date, meaning the end date
        /// or the recontact date when the end date is null, falls on or before the end date, and
        /// which are neither closed nor inactive.
        /// </summary>
        private static string GetActivitySql(string database)
        {
            var b = new SqlBuilder();
            b.AppendFormat(@"SELECT");
            b.AppendFormat(@"'33' AS ObjectType,");
            b.AppendFormat(@"CAST(T0.ClgCode AS NVARCHAR(254)) AS PrimaryKey,");
            b.AppendFormat(@"CAST(T0.ClgCode AS NVARCHAR(254)) AS Number,");
            b.AppendFormat(@"ISNULL(T0.endDate,T0.Recontact) AS Date,");
            b.AppendFormat(@"T1.CardCode AS CardCode,");
            b.AppendFormat(@"T1.CardName AS CardName,");
            b.AppendFormat(@"T0.Details AS Description,");
            b.AppendFormat(@"0.0 AS Amount");
            b.AppendFormat(@"FROM [{0}].dbo.OCLG T0", EscapeIdentifier(database));
            b.AppendFormat(@"LEFT JOIN [{0}].dbo.OCRD T1 ON T0.CardCode = T1.CardCode", EscapeIdentifier(database));
            b.AppendFormat(@"WHERE (T0.AttendUser = @UserSign OR T0.AttendEmpl = @EmpId)");
            b.AppendFormat(@"AND ISNULL(T0.endDate,T0.Recontact) <= @EndDate");
            b.AppendFormat(@"AND T0.Closed <> 'Y'");
            b.AppendFormat(@"AND T0.inactive = 'N'");
            return b.ToString(); ;
        }

        /// <summary>
        /// Selects open opportunities (status 'O') of the sales person whose predicted date falls
        /// on or before the end date. MaxSumLoc fills the amount.
        /// </summary>
        private static string GetOpportunitySql(string database)
        {
            var b = new SqlBuilder();
            b.AppendFormat(@"SELECT");
            b.AppendFormat(@"'97',");
            b.AppendFormat(@"CAST(T0.OpprId AS NVARCHAR(254)),");
            b.AppendFormat(@"CAST(T0.OpprId AS NVARCHAR(254)),");
            b.AppendFormat(@"T0.PredDate,");
            b.AppendFormat(@"T0.CardCode,");
            b.AppendFormat(@"T0.CardName,");
            b.AppendFormat(@"T0.Name,");
            b.AppendFormat(@"T0.MaxSumLoc");
            b.AppendFormat(@"FROM [{0}].dbo.OOPR T0", EscapeIdentifier(database));
            b.AppendFormat(@"WHERE T0.SlpCode = @Slpcode");
            b.AppendFormat(@"AND T0.PredDate <= @EndDate");
            b.AppendFormat(@"AND T0.Status = 'O'");
            return b.ToString(); ;
        }

        /// <summary>
        /// Used for quotations and purchase orders: selects open documents of the sales person due
        /// on or before the end date. NumAtCard fills the description and DocTotal the amount, and
        /// headerTable is placed into the text as given.
        /// </summary>
        private static string GetDocumentSql(string database, string headerTable)
        {
            var b = new SqlBuilder();
            b.AppendFormat(@"SELECT ");
            b.AppendFormat(@"T0.ObjType,");
            b.AppendFormat(@"CAST(T0.DocEntry AS NVARCHAR(254)),");
            b.AppendFormat(@"CAST(T0.DocNum AS NVARCHAR(254)),");
            b.AppendFormat(@"T0.DocDueDate,");
            b.AppendFormat(@"T0.CardCode,");
            b.AppendFormat(@"T0.CardName,");
            b.AppendFormat(@"T0.NumAtCard,");
            b.AppendFormat(@"T0.DocTotal");
            b.AppendFormat(@"FROM [{0}].dbo.{1} T0", EscapeIdentifier(database), headerTable);
            b.AppendFormat(@"WHERE T0.DocStatus = 'O'");
            b.AppendFormat(@"AND T0.SlpCode = @Slpcode");
            b.AppendFormat(@"AND T0.DocDueDate <= @EndDate");
            return b.ToString();
        }
    }
}
