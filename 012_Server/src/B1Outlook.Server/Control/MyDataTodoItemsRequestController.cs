/*
 * Builds and runs one SQL query that collects a user's open to-do entries from several business
 * tables in a single database. Each enabled filter flag adds one SELECT branch, joined with UNION
 * ALL onto a placeholder row. All branches share the same eight-column layout and bind the same
 * named parameters. The rows are then turned into MyDataTodoItem objects, and the placeholder row
 * is dropped.
 */
using System;
using System.Collections.Generic;
using Elderix.Utilities;
using B1Connector.Interface.Model;
using B1Connector.Shared.Control;
using B1Outlook.Shared.Model.Raven.Objects;
using B1Outlook.Shared.Model.Request.Objects;
using B1Outlook.Shared.Model.Response.Objects;
using B1Outlook.Shared.Model.Shared;
using SBO.DataAccess;
using B1Outlook.Server.Model;

namespace B1Outlook.Server.Control
{
    public static class MyDataTodoItemsRequestController
    {
        /// <summary>
        /// The result is an empty list when no filter flag is set, because only the placeholder row
        /// comes back and it is skipped. The database name is placed inside the SQL text, while the
        /// date and the user identifiers are bound as parameters.
        /// </summary>
        public static List<MyDataTodoItem> GetMyDataTodoItems(string apiKey, string database, UserIdentificationObject userIdentificationObject, DateTime toDate, FeatureRequestFilter filter)
        {
            var todoItems = new List<MyDataTodoItem>();

            // The name is escaped before any fragment is built, because every branch embeds it as
            // a bracketed identifier.
            database = EscapeIdentifier(database);

            var factoryType = DatabaseFactoryController.GetFactoryType(apiKey);
            var query = new SqlBuilder();

            if (factoryType == FactoryType.DiApi)
            {
                // The read-uncommitted isolation level is set only when the API key's factory type
                // is DiApi; for other factory types the query runs at the connection's default
                // level.
                query.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            }

            // The placeholder SELECT always comes first, so every later fragment can start with
            // UNION ALL, and the query stays valid even when no flag is set. In a UNION the first
            // SELECT also fixes the result column names that the reader uses below.
            query.AppendFormat(GetDummySql());

            if (filter.Activities)
            {
                query.AppendFormat("UNION ALL " + GetActivitySql(database));
            }

            if (filter.SalesOpportunities)
            {
                query.AppendFormat("UNION ALL " + GetOpportunitySql(database));
            }

            if (filter.ArQuotations)
            {
                // The filter flags pick the header table: ArQuotations reads OQUT, ApQuotations
                // reads OPQT and ApOrders reads OPOR, all through the same document template.
                query.AppendFormat("UNION ALL " + GetDocumentSql(database, "OQUT"));
            }

            if (filter.ApQuotations)
            {
                query.AppendFormat("UNION ALL " + GetDocumentSql(database, "OPQT"));
            }

            if (filter.ApOrders)
            {
                query.AppendFormat("UNION ALL " + GetDocumentSql(database, "OPOR"));
            }

            if (filter.ServiceCalls)
            {
                query.AppendFormat("UNION ALL " + GetServiceCallSql(database));
            }

            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var command = new DataLayerCommand(query.ToString());
            // Each branch uses only some of these parameters: activities use @UserSign and @EmpId,
            // opportunities and documents use @Slpcode, and service calls use @UserSign. @EndDate
            // is bound as a date without time and applies to every branch.
            command.AddParameter("@EndDate", toDate, DateTimeParameterOptions.DateWithoutTime);
            command.AddParameter("@UserSign", userIdentificationObject.UserId);
            command.AddParameter("@Slpcode", userIdentificationObject.SalesPersonId);
            command.AddParameter("@EmpId", userIdentificationObject.EmployeeId);

            using (var reader = dataLayer.GetRecords(command))
            {
                foreach (var row in reader.Rows)
                {
                    // Columns are read by the names the placeholder SELECT defines, not by the
                    // aliases in the later branches. For example, the activity branch's
                    // "ObjectType" and "Date" columns come back as ObjType and DueDate.
                    var objectType = (ObjectType)row.GetValueAsInteger("ObjType");

                    // -999 is the ObjType of the placeholder row; skipping it keeps it out of the
                    // result.
                    if (objectType == (ObjectType)(-999))
                    {
                        continue;
                    }

                    var primaryKey = row.GetValueAsString("PrimaryKey");
                    var number = row.GetValueAsString("Number");
                    var dueDate = row.GetValueAsDateTime("DueDate");
                    var description = row.GetValueAsString("Description");
                    var cardCode = row.GetValueAsString("CardCode");
                    var cardName = row.GetValueAsString("CardName");
                    var amount = row.GetValueAsDecimal("Amount");

                    todoItems.Add(new MyDataTodoItem(primaryKey, number, objectType, dueDate, description, amount, cardCode, cardName));
                }
            }

            return todoItems;
        }

        private static string EscapeIdentifier(string identifier)
        {
            // Doubles every closing bracket so the name stays inside the [ ] delimiters, for
            // example "a]b" becomes "a]]b" and is emitted as [a]]b]. A null name stays null.
            return identifier == null ? null : identifier.Replace("]", "]]");
        }

        private static string GetServiceCallSql(string database)
        {
            // Service calls match when the user is the assignee or a member of the queue the call
            // is assigned to, found through QUE1. They are dated by createDate, and the amount
            // column is fixed at 0.0. The call ID is the key, and DocNum is the number.
            SqlBuilder query = new SqlBuilder();
            query.AppendFormat("SELECT ");
            query.AppendFormat("T0.objType,");
            query.AppendFormat("CAST(T0.callID AS NVARCHAR(254)),");
            query.AppendFormat("CAST(T0.DocNum AS NVARCHAR(254)),");
            query.AppendFormat("T0.createDate,");
            query.AppendFormat("T0.customer,");
            query.AppendFormat("T0.custmrName,");
            query.AppendFormat("T0.subject,");
            query.AppendFormat("0.0");
            query.AppendFormat("FROM [{0}].dbo.OSCL T0", database);
            query.AppendFormat("WHERE (T0.assignee = @UserSign OR @UserSign IN (SELECT TS0.member FROM [{0}].dbo.QUE1 TS0 WHERE TS0.queueID = T0.Queue))", database);
            query.AppendFormat("AND T0.createDate <= @EndDate");
            query.AppendFormat("AND T0.status <> -1");
            return query.ToString();
        }

        /// <summary>
        /// Every column is a constant, and the SELECT has no FROM, so it yields exactly one row.
        /// Its aliases become the column names of the whole union.
        /// </summary>
        private static string GetDummySql()
        {
            SqlBuilder query = new SqlBuilder();

            query.AppendFormat("SELECT");
            query.AppendFormat("'-999' AS ObjType,");
            query.AppendFormat("'0' AS PrimaryKey,");
            query.AppendFormat("'0' AS Number,");
            query.AppendFormat("NULL AS DueDate,");
            query.AppendFormat("NULL AS CardCode,");
            query.AppendFormat("NULL AS CardName,");
            query.AppendFormat("NULL AS Description,");
            query.AppendFormat("0.0 AS Amount");

            return query.ToString();
        }

        private static string GetActivitySql(string database)
        {
            // Activities belong to the user if either the attending user matches @UserSign or the
            // attending employee matches @EmpId. Closed ones are excluded. The date used for both
            // the filter and the output is endDate, or Recontact when endDate is null. The
            // business partner join is a LEFT JOIN, so activities without a partner are still
            // returned.
            SqlBuilder query = new SqlBuilder();

            query.AppendFormat("SELECT");
            query.AppendFormat("'33' AS ObjectType,");
            query.AppendFormat("CAST(T0.ClgCode AS NVARCHAR(254)) AS PrimaryKey,");
            query.AppendFormat("CAST(T0.ClgCode AS NVARCHAR(254)) AS Number,");
            query.AppendFormat("ISNULL(T0.endDate,T0.Recontact) AS Date,");
            query.AppendFormat("T1.CardCode AS CardCode,");
            query.AppendFormat("T1.CardName AS CardName,");
            query.AppendFormat("T0.Details AS Description,");
            query.AppendFormat("0.0 AS Amount");
            query.AppendFormat("FROM [{0}].dbo.OCLG T0", database);
            query.AppendFormat("LEFT JOIN [{0}].dbo.OCRD T1 ON T0.CardCode = T1.CardCode", database);
            query.AppendFormat("WHERE (T0.AttendUser = @UserSign OR T0.AttendEmpl = @EmpId)");
            query.AppendFormat("AND ISNULL(T0.endDate,T0.Recontact) <= @EndDate");
            query.AppendFormat("AND T0.Closed <> 'Y'");

            return query.ToString();
        }

        private static string GetOpportunitySql(string database)
        {
            // The object type is the fixed value '97', and the opportunity ID fills both the key
            // and the number columns. Only status 'O' opportunities of the user's sales employee
            // with a predicted date up to @EndDate are returned. The opportunity name is the
            // description, and MaxSumLoc is the amount.
            SqlBuilder query = new SqlBuilder();

            query.AppendFormat("SELECT");
            query.AppendFormat("'97',");
            query.AppendFormat("CAST(T0.OpprId AS NVARCHAR(254)),");
            query.AppendFormat("CAST(T0.OpprId AS NVARCHAR(254)),");
            query.AppendFormat("T0.PredDate,");
            query.AppendFormat("T0.CardCode,");
            query.AppendFormat("T0.CardName,");
            query.AppendFormat("T0.Name,");
            query.AppendFormat("T0.MaxSumLoc");
            query.AppendFormat("FROM [{0}].dbo.OOPR T0", database);
            query.AppendFormat("WHERE T0.SlpCode = @Slpcode");
            query.AppendFormat("AND T0.PredDate <= @EndDate");
            query.AppendFormat("AND T0.Status = 'O'");

            return query.ToString();
        }

        private static string GetDocumentSql(string database, string headerTable)
        {
            // This one template serves every document header table passed in; the table name is
            // placed into the SQL text as given. It returns open documents ('O') of the user's
            // sales employee with a due date up to @EndDate. DocEntry is the key, DocNum the
            // number, NumAtCard the description and DocTotal the amount.
            SqlBuilder query = new SqlBuilder();

            query.AppendFormat("SELECT ");
            query.AppendFormat("T0.ObjType,");
            query.AppendFormat("CAST(T0.DocEntry AS NVARCHAR(254)),");
            query.AppendFormat("CAST(T0.DocNum AS NVARCHAR(254)),");
            query.AppendFormat("T0.DocDueDate,");
            query.AppendFormat("T0.CardCode,");
            query.AppendFormat("T0.CardName,");
            query.AppendFormat("T0.NumAtCard,");
            query.AppendFormat("T0.DocTotal");
            query.AppendFormat("FROM [{0}].dbo.{1} T0", database, headerTable);
            query.AppendFormat("WHERE T0.DocStatus = 'O'");
            query.AppendFormat("AND T0.SlpCode = @Slpcode");
            query.AppendFormat("AND T0.DocDueDate <= @EndDate");

            return query.ToString();
        }
    }
}
