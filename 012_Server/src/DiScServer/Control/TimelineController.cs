/*
 * Builds a timeline of the ten most recent records for one business partner card code. The records
 * come from opportunities, sales and purchase documents, activities, payments and service calls,
 * and each source is switched on by the request filter and by the partner type. The database kind
 * behind the API key picks the path. For T-SQL, every enabled source is joined into one UNION ALL
 * statement that the server sorts and trims. For HANA, each source runs as its own query and the
 * rows are merged, sorted and trimmed in memory. Both paths share the per-source SELECT builders,
 * which must all yield the same seven columns in the same order, and both read rows through
 * GetObjects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elderix.Logging;
using Elderix.Utilities;
using B1Connector.Interface.Model;
using B1Connector.Shared.Control;
using B1Outlook.Shared.Model.Request.Objects;
using B1Outlook.Shared.Model.Response.Objects;
using B1Outlook.Shared.Model.Shared;
using SBO.DataAccess;

namespace B1Outlook.Server.Control
{
    public static class TimelineController
    {
        /// <summary>
        /// Chooses the query path from the factory type registered for the API key, and any value
        /// besides Tsql or Hana throws ArgumentOutOfRangeException. The response echoes the
        /// request's database and card code.
        /// </summary>
        public static TimelineResponse GetTimelineRespons(string apiKey, TimelineRequest request)
        {
            FactoryType factoryType = DatabaseFactoryController.GetFactoryType(apiKey);

            switch (factoryType)
            {
                case FactoryType.Tsql:
                    List<Timeline> timeline = GetTimelineFromTsql(apiKey, request);
                    return new TimelineResponse(request.Database, request.CardCode, timeline);
                case FactoryType.Hana:
                    List<Timeline> timelineHana = GetTimelineFromHana(apiKey, request);
                    return new TimelineResponse(request.Database, request.CardCode, timelineHana);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Produces one statement of the form SELECT TOP 10 * FROM (dummy UNION ALL source UNION
        /// ALL source ...) ALLDATA ORDER BY DATE DESC. The server does the merge, and at most ten
        /// rows come back.
        /// </summary>
        private static List<Timeline> GetTimelineFromTsql(string apiKey, TimelineRequest request)
        {
            TimelineRequestFilter filter = request.Filter;
            SqlBuilder sql = new SqlBuilder();
            
            // READ UNCOMMITTED lets the query read without waiting on locks held by writers, at
            // the cost of possibly returning rows from transactions that are not yet committed.
            sql.AppendFormat(@"SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            sql.AppendFormat(@"SELECT TOP 10 * FROM");
            sql.AppendFormat(@"(");
            sql.AppendFormat(@"SELECT * FROM ");
            // The dummy row comes first so that every source block can open with UNION ALL, and
            // the statement stays valid even when no filter is set. Its ObjectType of -999 makes
            // GetObjects drop it, and its null Date sorts after real dates in a descending SQL
            // Server sort.
            sql.AppendFormat('(' + GetDummySql() + ") DUMMY");

            //Opportunities
            if (filter.SalesOpportunities && request.BpType != BusinessPartnerType.Supplier)
            {
                sql.AppendFormat(@"UNION ALL");
                sql.AppendFormat(@"SELECT * FROM ");
                sql.AppendFormat(@"(");
                GetOpportunitiesSql(request, sql);

                sql.AppendFormat(@") OPPORTUNITIES");
            }

            //ArQuotations
            if (request.BpType != BusinessPartnerType.Supplier && filter.ArQuotations)
            {
                GetDocumentSql(request, sql, "OQUT");
            }

            //ArOrders
            if (request.BpType != BusinessPartnerType.Supplier && filter.ArOrders)
            {
                GetDocumentSql(request, sql, "ORDR");
            }

            //Ar Invoices
            if (request.BpType == BusinessPartnerType.Customer && filter.ArInvoices)
            {
                GetDocumentSql(request, sql, "OINV");
            }

            //ApQuotations
            if (request.BpType == BusinessPartnerType.Supplier && filter.ApQuotations)
            {
                GetDocumentSql(request, sql, "OPQT");
            }

            //ApOrders
            if (request.BpType == BusinessPartnerType.Supplier && filter.ApOrders)
            {
                GetDocumentSql(request, sql, "OPOR");
            }

            //ApInvoices
            if (request.BpType == BusinessPartnerType.Supplier && filter.ApInvoices)
            {
                GetDocumentSql(request, sql, "OPCH");
            }

            //Activities
            if (filter.Activities)
            {
                sql.AppendFormat(@"UNION ALL");
                sql.AppendFormat(@"SELECT * FROM ");
                sql.AppendFormat(@"(");
                GetActivitySql(request, sql);

                sql.AppendFormat(@") ACTIVITIES");
            }

            //Incoming Payments
            if (filter.IncomingPayment && request.BpType != BusinessPartnerType.Lead)
            {
                sql.AppendFormat(@"UNION ALL");
                sql.AppendFormat(@"SELECT * FROM ");
                sql.AppendFormat(@"(");
                GetIncomingPaymentSql(request, sql);

                sql.AppendFormat(@") INCOMINGPAYMENTS");
            }

            //Outgoing Payments
            if (filter.OutgoingPayment && request.BpType != BusinessPartnerType.Lead)
            {
                sql.AppendFormat(@"UNION ALL");
                sql.AppendFormat(@"SELECT * FROM");
                sql.AppendFormat(@"(");
                GetOutgoingPaymentSql(request, sql);

                sql.AppendFormat(@") OUTGOINGPAYMENTS");
            }

            //Service Calls
            if (request.BpType == BusinessPartnerType.Customer && filter.ServiceCalls)
            {
                sql.AppendFormat(@"UNION ALL");
                sql.AppendFormat(@"SELECT * FROM ");
                sql.AppendFormat(@"(");
                GetServiceCallSql(request, sql);

                sql.AppendFormat(@") SERVICECALL");
            }

            // Closes the union. The outer TOP 10 keeps the ten newest rows overall, after each
            // source has already been cut to its own newest ten.
            sql.AppendFormat(@") ALLDATA");
            sql.AppendFormat(@"ORDER BY DATE DESC");

            DataLayerInstance instance = DatabaseFactoryController.GetDataLayer(apiKey);
            return GetObjects(request, sql, instance);
        }

        private static List<Timeline> GetObjects(TimelineRequest request, SqlBuilder sql, DataLayerInstance instance)
        {
            DataLayerCommand cmd = new DataLayerCommand(sql.ToString());
            cmd.AddParameter("@CardCode", request.CardCode);
            List<Timeline> timeline = new List<Timeline>();

            using (IDataLayerReader reader = instance.GetRecords(cmd))
            {
                foreach (IDataLayerReaderRow row in reader.Rows)
                {
                    // The integer column is cast straight to the enum. The -999 sentinel is
                    // checked before any other column is read, so the dummy row's null Date is
                    // never passed to GetValueAsDateTime.
                    ObjectType objectType = (ObjectType) row.GetValueAsInteger("ObjectType");

                    if ((int) objectType != -999)
                    {
                        DateTime date = row.GetValueAsDateTime("Date");
                        string description = row.GetValueAsString("Description");
                        string createdBy = row.GetValueAsString("CreatedBy");
                        string primaryKey = row.GetValueAsString("PrimaryKey");
                        string number = row.GetValueAsString("Number");
                        string status = row.GetValueAsString("Status");
                        // A null, empty or whitespace PrimaryKey falls back to the Number text;
                        // for example, PrimaryKey '' with Number '42' is stored with key '42'.
                        if (String.IsNullOrWhiteSpace(primaryKey))
                        {
                            primaryKey = number;
                        }
                        timeline.Add(new Timeline(date, description, createdBy, primaryKey, number, objectType, status));
                    }
                }
            }
            return timeline;
        }

        /// <summary>
        /// Runs each enabled source as a separate query with its own SqlBuilder and no UNION
        /// wrapper, and the filter and partner-type rules match the T-SQL path exactly. Each source
        /// returns at most ten rows, so a customer with all eight of its sources enabled can fetch
        /// up to 80 rows before trimming.
        /// </summary>
        private static List<Timeline> GetTimelineFromHana(string apiKey, TimelineRequest request)
        {
            TimelineRequestFilter filter = request.Filter;

            DataLayerInstance instance = DatabaseFactoryController.GetDataLayer(apiKey);

            List<Timeline> timeline = new List<Timeline>();

            //Opportunities
            if (filter.SalesOpportunities && request.BpType != BusinessPartnerType.Supplier)
            {
                SqlBuilder sqlOpportunities = new SqlBuilder();

                GetOpportunitiesSql(request, sqlOpportunities);
                timeline.AddRange(GetObjects(request, sqlOpportunities, instance));
            }

            //ArQuotations
            if (request.BpType != BusinessPartnerType.Supplier && filter.ArQuotations)
            {
                SqlBuilder sqlArQuotations = new SqlBuilder();

                // Uses the select part directly, because GetDocumentSql prepends UNION ALL, which
                // only fits after the dummy row of the T-SQL statement.
                GetDocumentSqlSelectPart(request, sqlArQuotations, "OQUT");
                timeline.AddRange(GetObjects(request, sqlArQuotations, instance));
            }

            //ArOrders
            if (request.BpType != BusinessPartnerType.Supplier && filter.ArOrders)
            {
                SqlBuilder sqlArOrders = new SqlBuilder();

                GetDocumentSqlSelectPart(request, sqlArOrders, "ORDR");
                timeline.AddRange(GetObjects(request, sqlArOrders, instance));
            }

            //Ar Invoices
            if (request.BpType == BusinessPartnerType.Customer && filter.ArInvoices)
            {
                SqlBuilder sqlArInvoices = new SqlBuilder();

                GetDocumentSqlSelectPart(request, sqlArInvoices, "OINV");
                timeline.AddRange(GetObjects(request, sqlArInvoices, instance));
            }

            //ApQuotations
            if (request.BpType == BusinessPartnerType.Supplier && filter.ApQuotations)
            {
                SqlBuilder sqlApQuotations = new SqlBuilder();

                GetDocumentSqlSelectPart(request, sqlApQuotations, "OPQT");
                timeline.AddRange(GetObjects(request, sqlApQuotations, instance));
            }

            //ApOrders
            if (request.BpType == BusinessPartnerType.Supplier && filter.ApOrders)
            {
                SqlBuilder sqlApOrders = new SqlBuilder();

                GetDocumentSqlSelectPart(request, sqlApOrders, "OPOR");
                timeline.AddRange(GetObjects(request, sqlApOrders, instance));
            }

            //ApInvoices
            if (request.BpType == BusinessPartnerType.Supplier && filter.ApInvoices)
            {
                SqlBuilder sqlApInvoices = new SqlBuilder();

                GetDocumentSqlSelectPart(request, sqlApInvoices, "OPCH");
                timeline.AddRange(GetObjects(request, sqlApInvoices, instance));
            }

            //Activities
            if (filter.Activities)
            {
                SqlBuilder sqlActivities = new SqlBuilder();

                GetActivitySql(request, sqlActivities);
                timeline.AddRange(GetObjects(request, sqlActivities, instance));
            }

            //Incoming Payments
            if (filter.IncomingPayment && request.BpType != BusinessPartnerType.Lead)
            {
                SqlBuilder sqlIncomingPayment = new SqlBuilder();

                GetIncomingPaymentSql(request, sqlIncomingPayment);
                timeline.AddRange(GetObjects(request, sqlIncomingPayment, instance));
            }

            //Outgoing Payments
            if (filter.OutgoingPayment && request.BpType != BusinessPartnerType.Lead)
            {
                SqlBuilder sqlOutgoingPayment = new SqlBuilder();

                GetOutgoingPaymentSql(request, sqlOutgoingPayment);
                timeline.AddRange(GetObjects(request, sqlOutgoingPayment, instance));
            }

            //Service Calls
            if (request.BpType == BusinessPartnerType.Customer && filter.ServiceCalls)
            {
                SqlBuilder sqlServiceCall = new SqlBuilder();

                GetServiceCallSql(request, sqlServiceCall);
                timeline.AddRange(GetObjects(request, sqlServiceCall, instance));
            }

            // Sorting by Date and keeping ten mirrors the outer ORDER BY and TOP 10 of the T-SQL
            // statement. OrderByDescending is stable, so rows with equal dates keep the order in
            // which their sources were added.
            return timeline.OrderByDescending(x => x.Date).Take(10).ToList();
        }

        /// <summary>
        /// Doubles every ']' so the name can sit inside [ ] without closing the bracketed
        /// identifier early; for example, 'Demo]DB' becomes 'Demo]]DB' and is written as
        /// [Demo]]DB]. A null name stays null.
        /// </summary>
        private static string EscapeDatabaseName(string database)
        {
            return database == null ? null : database.Replace("]", "]]");
        }

        /// <summary>
        /// Service calls are keyed by callID and filtered on the customer column rather than
        /// CardCode, and Status is the status name from OSCS. The inner joins to OUSR and OSCS drop
        /// any call whose creator or status has no matching row.
        /// </summary>
        private static void GetServiceCallSql(TimelineRequest request, SqlBuilder sql)
        {
            sql.AppendFormat("SELECT ");
            sql.AppendFormat("TOP 10 ");
            sql.AppendFormat("T0.objType AS ObjectType,");
            sql.AppendFormat("T0.createDate AS Date,");
            sql.AppendFormat("T1.U_NAME AS CreatedBy,");
            // Each source casts its key to NVARCHAR(254) so that PrimaryKey has one type across
            // all UNION ALL branches.
            sql.AppendFormat("CAST(T0.callID AS NVARCHAR(254)) AS PrimaryKey,");
            sql.AppendFormat("T0.DocNum AS Number,");
            sql.AppendFormat("T0.subject AS Description,");
            sql.AppendFormat("T2.Name AS Status");
            sql.AppendFormat("FROM [{0}].dbo.OSCL T0 ", EscapeDatabaseName(request.Database));
            sql.AppendFormat("JOIN [{0}].dbo.OUSR T1 ON T0.userSign = T1.INTERNAL_K", EscapeDatabaseName(request.Database));
            sql.AppendFormat("JOIN [{0}].dbo.OSCS T2 ON T0.status = T2.statusID", EscapeDatabaseName(request.Database));
            sql.AppendFormat("WHERE T0.customer = @CardCode");
            sql.AppendFormat("ORDER BY T0.createDate DESC");
        }

        /// <summary>
        /// Outgoing payments come from OVPM. No status column is read here, so an empty string
        /// fills the Status slot to keep the seven-column shape.
        /// </summary>
        private static void GetOutgoingPaymentSql(TimelineRequest request, SqlBuilder sql)
        {
            sql.AppendFormat("SELECT ");
            sql.AppendFormat("TOP 10 ");
            sql.AppendFormat("T0.ObjType AS ObjectType,");
            sql.AppendFormat("T0.CreateDate AS Date,");
            sql.AppendFormat("T1.U_NAME AS CreatedBy,");
            sql.AppendFormat("CAST(T0.DocEntry AS NVARCHAR(254)) AS PrimaryKey,");
            sql.AppendFormat("T0.DocNum AS Number,");
            sql.AppendFormat("T0.Comments AS Description,");
            sql.AppendFormat("'' AS Status");
            sql.AppendFormat("FROM [{0}].dbo.OVPM T0 ", EscapeDatabaseName(request.Database));
            sql.AppendFormat("JOIN [{0}].dbo.OUSR T1 ON T0.UserSign = T1.INTERNAL_K", EscapeDatabaseName(request.Database));
            sql.AppendFormat("WHERE T0.CardCode = @CardCode");
            sql.AppendFormat("ORDER BY T0.CreateDate DESC");
        }

        /// <summary>
        /// Incoming payments come from ORCT and are built the same way as outgoing payments, with
        /// the same empty Status.
        /// </summary>
        private static void GetIncomingPaymentSql(TimelineRequest request, SqlBuilder sql)
        {
            sql.AppendFormat("SELECT ");
            sql.AppendFormat("TOP 10 ");
            sql.AppendFormat("T0.ObjType AS ObjectType,");
            sql.AppendFormat("T0.CreateDate AS Date,");
            sql.AppendFormat("T1.U_NAME AS CreatedBy,");
            sql.AppendFormat("CAST(T0.DocEntry AS NVARCHAR(254)) AS PrimaryKey,");
            sql.AppendFormat("T0.DocNum AS Number,");
            sql.AppendFormat("T0.Comments AS Description,");
            sql.AppendFormat("'' AS Status");
            sql.AppendFormat("FROM [{0}].dbo.ORCT T0 ", EscapeDatabaseName(request.Database));
            sql.AppendFormat("JOIN [{0}].dbo.OUSR T1 ON T0.UserSign = T1.INTERNAL_K", EscapeDatabaseName(request.Database));
            sql.AppendFormat("WHERE T0.CardCode = @CardCode");
            sql.AppendFormat("ORDER BY T0.CreateDate DESC");
        }

        /// <summary>
        /// Activities carry the constant object type 33, use ClgCode both as key and as number, and
        /// are dated by CntctDate rather than by a creation date.
        /// </summary>
        private static void GetActivitySql(TimelineRequest request, SqlBuilder sql)
        {
            sql.AppendFormat("SELECT TOP 10 ");
            sql.AppendFormat("33 AS ObjectType,");
            sql.AppendFormat("T0.CntctDate AS Date,");
            sql.AppendFormat("T1.U_NAME AS CreatedBy,");
            sql.AppendFormat("CAST(T0.ClgCode AS NVARCHAR(254)) AS PrimaryKey,");
            sql.AppendFormat("T0.ClgCode AS Number,");
            sql.AppendFormat("T0.Details AS Description,");
            // Combines the Closed, tentative and inactive columns with + into one Status value.
            sql.AppendFormat("T0.Closed+T0.tentative+T0.inactive AS Status");
            sql.AppendFormat("FROM [{0}].dbo.OCLG T0 ", EscapeDatabaseName(request.Database));
            sql.AppendFormat("JOIN [{0}].dbo.OUSR T1 ON T0.UserSign = T1.INTERNAL_K", EscapeDatabaseName(request.Database));
            sql.AppendFormat("WHERE T0.CardCode = @CardCode");
            sql.AppendFormat("ORDER BY T0.CntctDate DESC");
        }

        /// <summary>
        /// The column order and aliases here name the result columns of the whole union, because
        /// UNION ALL takes its names from the first branch and matches later branches by position.
        /// </summary>
        private static string GetDummySql()
        {
            return "SELECT -999 AS ObjectType, null AS Date, NULL AS CreatedBy, NULL AS PrimaryKey, 0 AS Number, NULL AS Description, NULL AS Status";
        }

        /// <summary>
        /// Opportunities carry the constant object type 97, are dated by OpenDate, and use OpprId
        /// as Number.
        /// </summary>
        private static void GetOpportunitiesSql(TimelineRequest request, SqlBuilder sql)
        {
            sql.AppendFormat("SELECT ");
            sql.AppendFormat("TOP 10 ");
            sql.AppendFormat("97 AS ObjectType, ");
            sql.AppendFormat("T0.OpenDate AS Date,");
            sql.AppendFormat("T1.U_NAME AS CreatedBy,");
            sql.AppendFormat("CAST(T0.DocEntry AS NVARCHAR(254)) AS PrimaryKey,");
            sql.AppendFormat("T0.OpprId AS Number,");
            sql.AppendFormat("T0.Name AS Description,");
            sql.AppendFormat("T0.Status AS Status");
            sql.AppendFormat("FROM [{0}].dbo.OOPR T0 ", EscapeDatabaseName(request.Database));
            sql.AppendFormat("JOIN [{0}].dbo.OUSR T1 ON T0.UserSign = T1.INTERNAL_K", EscapeDatabaseName(request.Database));
            sql.AppendFormat("WHERE T0.CardCode = @CardCode");
            sql.AppendFormat("ORDER BY T0.OpenDate DESC");
        }

        /// <summary>
        /// Wraps one document table's select as a UNION ALL branch aliased with the table name, for
        /// use in the T-SQL statement only.
        /// </summary>
        private static void GetDocumentSql(TimelineRequest request, SqlBuilder sql, string table)
        {
            sql.AppendFormat(@"UNION ALL");
            sql.AppendFormat(@"SELECT * FROM ");
            sql.AppendFormat(@"(");

            GetDocumentSqlSelectPart(request, sql, table);

            // The table name is written into the SQL as it stands, so callers pass only fixed
            // table names such as OQUT or OPCH.
            sql.AppendFormat(@") {0}", table);
        }

        /// <summary>
        /// Shared SELECT for the document tables passed in, where NumAtCard serves as the
        /// description and DocStatus as the status. Only the database name goes through
        /// EscapeDatabaseName.
        /// </summary>
        private static void GetDocumentSqlSelectPart(TimelineRequest request, SqlBuilder sql, string table)
        {
            sql.AppendFormat("SELECT ");
            sql.AppendFormat("TOP 10 ");
            sql.AppendFormat("T0.ObjType AS ObjectType,");
            sql.AppendFormat("T0.CreateDate AS Date,");
            sql.AppendFormat("T1.U_NAME AS CreatedBy,");
            sql.AppendFormat("CAST(T0.DocEntry AS NVARCHAR(254)) AS PrimaryKey,");
            sql.AppendFormat("T0.DocNum AS Number,");
            sql.AppendFormat("T0.NumAtCard AS Description,");
            sql.AppendFormat("T0.DocStatus AS Status");
            sql.AppendFormat("FROM [{0}].dbo.{1} T0 ", EscapeDatabaseName(request.Database), table);
            sql.AppendFormat("JOIN [{0}].dbo.OUSR T1 ON T0.UserSign = T1.INTERNAL_K", EscapeDatabaseName(request.Database));
            // Every source filters on @CardCode, which GetObjects binds, so a new source must use
            // the same parameter name.
            sql.AppendFormat("WHERE T0.CardCode = @CardCode");
            sql.AppendFormat("ORDER BY T0.CreateDate DESC");
        }
    }
}
