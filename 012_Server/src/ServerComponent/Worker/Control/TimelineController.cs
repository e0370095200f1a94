/*
 * Builds a business partner's "timeline": the ten newest records of several kinds (opportunities,
 * sales and purchase documents, activities, payments, service calls) that belong to one CardCode.
 * The public entry point picks a strategy by the database type behind the API key. For SQL Server
 * it composes one batch that UNIONs per-source TOP 10 sub-selects and sorts them. For HANA it runs
 * the same sub-selects one by one and merges and sorts in memory. Both paths share the per-source
 * SQL builders and GetObjects, which binds @CardCode and maps rows to Timeline objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Model;
using SBO.DataAccess;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;

// ReSharper disable ArgumentsStyleLiteral

namespace ServerComponent.Worker.Control
{
    /// <summary>
    /// Stateless; every call rebuilds its SQL from the request, so concurrent calls share nothing
    /// but the data layer returned by DatabaseFactoryController.
    /// </summary>
    public static class TimelineController
    {
        #region Public Methods

        /// <summary>
        /// Wraps the entries with the database name and CardCode from the request, so the caller
        /// can match the response to what it asked for.
        /// </summary>
        public static TimelineResponse GetTimelineRespons(string apiKey, TimelineRequest request)
        {
            // The API key alone decides the database type, and through it whether one combined
            // query or one query per source is used.
            var type = DatabaseFactoryController.GetFactoryType(apiKey);

            switch (type)
            {
                case FactoryType.SqlServer2012:
                    var timelineEntriesTsql = GetTimelineFromTsql(apiKey, request);
                    return new TimelineResponse(
                        request.DatabaseToWorkWith,
                        request.CardCode,
                        timelineEntriesTsql);

                case FactoryType.Hana:
                    var timelineEntriesHana = GetTimelineFromHana(apiKey, request);
                    return new TimelineResponse(
                        request.DatabaseToWorkWith,
                        request.CardCode,
                        timelineEntriesHana);

                // Any other factory type is rejected with no message, so adding a type to
                // FactoryType needs a new case here.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion

        /// <summary>
        /// Sources are chosen by filter flag and BpType; every chosen branch is appended as "UNION
        /// ALL SELECT * FROM (...) alias", so all sub-selects must return the same seven columns in
        /// the same order.
        /// </summary>
        private static List<Timeline> GetTimelineFromTsql(string apiKey, TimelineRequest request)
        {
            var filter = request.Filter;

            var sql = new SqlBuilder();

            // Lets the read go ahead without waiting on locks held by open transactions, at the
            // cost of possibly seeing uncommitted rows.
            sql.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            // The outer TOP 10, with the ORDER BY below, keeps only the ten newest rows across all
            // sources, e.g. 3 sources with 10 rows each give 30 candidates and 10 are returned.
            sql.AppendFormat("SELECT TOP 10 * FROM");
            sql.AppendFormat("(");

            sql.AppendFormat("SELECT * FROM ");
            // The dummy select is always the first branch, so every real source can begin with
            // UNION ALL whatever filters are set, and a request with no filters still yields valid
            // SQL.
            sql.AppendFormat("(" + GetDummySql() + ") DUMMY");

            #region Opportunities

            // Opportunities, sales quotations and sales orders are skipped only for vendors, so
            // both customers and leads get them.
            if (filter.SalesOpportunities && request.BpType != BusinessPartnerType.Vendor)
            {
                sql.AppendFormat("UNION ALL");
                sql.AppendFormat("SELECT * FROM ");
                sql.AppendFormat("(");

                GetOpportunitiesSql(request, sql);

                sql.AppendFormat(") OPPORTUNITIES");
            }

            #endregion

            #region Sales Quotation

            if (request.BpType != BusinessPartnerType.Vendor && filter.ArQuotations)
            {
                GetDocumentSql(request, sql, "OQUT");
            }

            #endregion

            #region Sales Orders

            if (request.BpType != BusinessPartnerType.Vendor && filter.ArOrders)
            {
                GetDocumentSql(request, sql, "ORDR");
            }

            #endregion

            #region A/R Invoice

            // A/R invoices, like service calls, require BpType to be exactly Customers; leads get
            // neither.
            if (request.BpType == BusinessPartnerType.Customers && filter.ArInvoices)
            {
                GetDocumentSql(request, sql, "OINV");
            }

            #endregion

            #region Purchase Quotation

            // Purchase quotations, orders and invoices appear only for vendors.
            if (request.BpType == BusinessPartnerType.Vendor && filter.ApQuotations)
            {
                GetDocumentSql(request, sql, "OPQT");
            }

            #endregion

            #region Purchase Order

            if (request.BpType == BusinessPartnerType.Vendor && filter.ApOrders)
            {
                GetDocumentSql(request, sql, "OPOR");
            }

            #endregion

            #region A/P Invoice

            if (request.BpType == BusinessPartnerType.Vendor && filter.ApInvoices)
            {
                GetDocumentSql(request, sql, "OPCH");
            }

            #endregion

            #region Activities

            // Activities have no BpType condition and are added for every partner type.
            if (filter.Activities)
            {
                sql.AppendFormat("UNION ALL");
                sql.AppendFormat("SELECT * FROM ");
                sql.AppendFormat("(");

                GetActivitySql(request, sql);

                sql.AppendFormat(") ACTIVITIES");
            }

            #endregion

            #region Icoming Payment
            // Payments are skipped for leads but kept for customers and vendors.
            if (filter.IncomingPayment && request.BpType != BusinessPartnerType.Lead)
            {
                sql.AppendFormat("UNION ALL");
                sql.AppendFormat("SELECT * FROM ");
                sql.AppendFormat("(");

                GetIncomingPaymentSql(request, sql);

                sql.AppendFormat(") INCOMINGPAYMENTS");
            }

            #endregion

            #region Outgoing Payment

            if (filter.OutgoingPayment && request.BpType != BusinessPartnerType.Lead)
            {
                sql.AppendFormat("UNION ALL");
                sql.AppendFormat("SELECT * FROM");
                sql.AppendFormat("(");

                GetOutgoingPaymentSql(request, sql);

                sql.AppendFormat(") OUTGOINGPAYMENTS");
            }

            #endregion

            #region Service Call

            if (request.BpType == BusinessPartnerType.Customers && filter.ServiceCalls)
            {
                sql.AppendFormat("UNION ALL");
                sql.AppendFormat("SELECT * FROM ");
                sql.AppendFormat("(");

                GetServiceCallSql(request, sql);

                sql.AppendFormat(") SERVICECALL");
            }

            #endregion

            // Closes the outer derived table; its alias is needed because SQL Server requires
            // derived tables to be named.
            sql.AppendFormat(") ALLDATA");

            // In SQL Server NULL sorts lowest, so the dummy row's NULL date lands last under DESC
            // and only takes a place in the top 10 when fewer than ten real rows exist.
            sql.AppendFormat("ORDER BY DATE DESC");

            var instance = DatabaseFactoryController.GetDataLayer(apiKey);

            return GetObjects(request, sql, instance);
        }

        /// <summary>
        /// Runs one query and maps each row by column alias; every sub-select must therefore alias
        /// its columns as ObjectType, Date, CreatedBy, PrimaryKey, Number, Description and Status.
        /// </summary>
        private static List<Timeline> GetObjects(TimelineRequest request, SqlBuilder sql, DataLayerInstance instance)
        {
            var query = new DataLayerCommand(sql.ToString());
            // Every source filters on @CardCode, so one parameter serves the whole combined batch
            // as well as each separate HANA query.
            query.AddParameter("@CardCode", request.CardCode);

            var timeline = new List<Timeline>();

            // The using block disposes the reader before the list is returned, so each call holds
            // the connection's result set only while mapping.
            using (var reader = instance.GetRecords(query))
            {
                foreach (var row in reader.Rows)
                {
                    // ObjectType arrives as an integer column and is cast straight to the enum;
                    // values without a named member still pass through as plain numbers.
                    var objectType = (ObjectType)row.GetValueAsInteger("ObjectType");

                    // Rows of ObjectType.Dummy are dropped, so the combined query can return fewer
                    // than ten entries.
                    if (objectType == ObjectType.Dummy)
                    {
                        continue;
                    }

                    var date = row.GetValueAsDateTime("Date");
                    var description = row.GetValueAsString("Description");
                    var createdBy = row.GetValueAsString("CreatedBy");
                    var primaryKey = row.GetValueAsString("PrimaryKey");
                    var number = row.GetValueAsString("Number");
                    var status = row.GetValueAsString("Status");

                    // Falls back to the number when the key is blank, e.g. PrimaryKey "" and
                    // Number "1024" gives PrimaryKey "1024".
                    if (string.IsNullOrWhiteSpace(primaryKey))
                    {
                        primaryKey = number;
                    }

                    timeline.Add(new Timeline(date, description, createdBy, primaryKey, number, objectType, status));
                }
            }

            return timeline;
        }

        /// <summary>
        /// Each chosen source becomes its own query without the UNION wrapper or dummy branch;
        /// results are concatenated and trimmed in memory, giving the same ten-newest result as the
        /// SQL path.
        /// </summary>
        private static List<Timeline> GetTimelineFromHana(string apiKey, TimelineRequest request)
        {
            var filter = request.Filter;

            // One data layer instance is fetched and reused for all the separate queries below.
            var instance = DatabaseFactoryController.GetDataLayer(apiKey);

            var timeline = new List<Timeline>();

            #region Opportunities

            if (filter.SalesOpportunities && request.BpType != BusinessPartnerType.Vendor)
            {
                // A fresh builder per source is required, since each query runs on its own and
                // must hold exactly one SELECT.
                var sql = new SqlBuilder();

                GetOpportunitiesSql(request, sql);

                timeline.AddRange(GetObjects(request, sql, instance));
            }

            #endregion

            #region Sales Quotation

            if (request.BpType != BusinessPartnerType.Vendor && filter.ArQuotations)
            {
                var sql = new SqlBuilder();
                // Calls the select part directly; GetDocumentSql would add the UNION ALL prefix
                // meant only for the combined query.
                GetDocumentSqlSelectPart(request, sql, "OQUT");
                timeline.AddRange(GetObjects(request, sql, instance));
            }

            #endregion

            #region Sales Orders

            if (request.BpType != BusinessPartnerType.Vendor && filter.ArOrders)
            {
                var sql = new SqlBuilder();
                GetDocumentSqlSelectPart(request, sql, "ORDR");
                timeline.AddRange(GetObjects(request, sql, instance));
            }

            #endregion

            #region A/R Invoice

            if (request.BpType == BusinessPartnerType.Customers && filter.ArInvoices)
            {
                var sql = new SqlBuilder();
                GetDocumentSqlSelectPart(request, sql, "OINV");
                timeline.AddRange(GetObjects(request, sql, instance));
            }

            #endregion

            #region Purchase Quotation

            if (request.BpType == BusinessPartnerType.Vendor && filter.ApQuotations)
            {
                var sql = new SqlBuilder();
                GetDocumentSqlSelectPart(request, sql, "OPQT");
                timeline.AddRange(GetObjects(request, sql, instance));
            }

            #endregion

            #region Purchase Order

            if (request.BpType == BusinessPartnerType.Vendor && filter.ApOrders)
            {
                var sql = new SqlBuilder();
                GetDocumentSqlSelectPart(request, sql, "OPOR");
                timeline.AddRange(GetObjects(request, sql, instance));
            }

            #endregion

            #region A/P Invoice

            if (request.BpType == BusinessPartnerType.Vendor && filter.ApInvoices)
            {
                var sql = new SqlBuilder();
                GetDocumentSqlSelectPart(request, sql, "OPCH");
                timeline.AddRange(GetObjects(request, sql, instance));
            }

            #endregion

            #region Activities

            // As in the SQL path, activities are included for any BpType.
            if (filter.Activities)
            {
                var sql = new SqlBuilder();
                GetActivitySql(request, sql);
                timeline.AddRange(GetObjects(request, sql, instance));
            }

            #endregion

            #region Icoming Payment

            if (filter.IncomingPayment && request.BpType != BusinessPartnerType.Lead)
            {
                var sql = new SqlBuilder();
                GetIncomingPaymentSql(request, sql);
                timeline.AddRange(GetObjects(request, sql, instance));
            }

            #endregion

            #region Outgoing Payment

            if (filter.OutgoingPayment && request.BpType != BusinessPartnerType.Lead)
            {
                var sql = new SqlBuilder();
                GetOutgoingPaymentSql(request, sql);
                timeline.AddRange(GetObjects(request, sql, instance));
            }

            #endregion

            #region Service Call

            if (request.BpType == BusinessPartnerType.Customers && filter.ServiceCalls)
            {
                var sql = new SqlBuilder();
                GetServiceCallSql(request, sql);
                timeline.AddRange(GetObjects(request, sql, instance));
            }

            #endregion

            // Each source already returned at most ten rows, so at most about a hundred are sorted
            // here before the ten newest are kept.
            return timeline.OrderByDescending(x => x.Date).Take(10).ToList();
        }

        /// <summary>
        /// Doubling "]" keeps a name inside its bracket quotes, e.g. "a]b" becomes "a]]b" and is
        /// written as [a]]b]; null passes through as null.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            return name == null ? null : name.Replace("]", "]]");
        }

        /// <summary>
        /// Service calls match on the customer column rather than CardCode, and their status text
        /// comes from a join to OSCS by status id.
        /// </summary>
        private static void GetServiceCallSql(TimelineRequest request, SqlBuilder sql)
        {
            sql.AppendFormat("SELECT ");
            sql.AppendFormat("TOP 10 ");
            sql.AppendFormat("T0.objType AS ObjectType,");
            sql.AppendFormat("T0.createDate AS Date,");
            sql.AppendFormat("T1.U_NAME AS CreatedBy,");
            // The key is cast to NVARCHAR(254) in every source so the PrimaryKey column has one
            // type across all UNION branches.
            sql.AppendFormat("CAST(T0.callID AS NVARCHAR(254)) AS PrimaryKey,");
            sql.AppendFormat("T0.DocNum AS Number,");
            sql.AppendFormat("T0.subject AS Description,");
            sql.AppendFormat("T2.Name AS Status");

            sql.AppendFormat("FROM [{0}].dbo.OSCL T0 ", EscapeIdentifier(request.DatabaseToWorkWith));
            sql.AppendFormat("JOIN [{0}].dbo.OUSR T1 ON T0.userSign = T1.INTERNAL_K", EscapeIdentifier(request.DatabaseToWorkWith));
            sql.AppendFormat("JOIN [{0}].dbo.OSCS T2 ON T0.status = T2.statusID", EscapeIdentifier(request.DatabaseToWorkWith));
            // The inner ORDER BY makes TOP 10 take the newest ten calls, not an arbitrary ten.
            sql.AppendFormat("WHERE T0.customer = @CardCode");
            sql.AppendFormat("ORDER BY T0.createDate DESC");
        }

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
            // Payments have no status column, so an empty literal keeps the seven-column shape the
            // UNION and GetObjects depend on.
            sql.AppendFormat("'' AS Status");

            sql.AppendFormat("FROM [{0}].dbo.OVPM T0 ", EscapeIdentifier(request.DatabaseToWorkWith));
            sql.AppendFormat("JOIN [{0}].dbo.OUSR T1 ON T0.UserSign = T1.INTERNAL_K", EscapeIdentifier(request.DatabaseToWorkWith));

            sql.AppendFormat("WHERE T0.CardCode = @CardCode");
            sql.AppendFormat("ORDER BY T0.CreateDate DESC");
        }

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

            sql.AppendFormat("FROM [{0}].dbo.ORCT T0 ", EscapeIdentifier(request.DatabaseToWorkWith));
            sql.AppendFormat("JOIN [{0}].dbo.OUSR T1 ON T0.UserSign = T1.INTERNAL_K", EscapeIdentifier(request.DatabaseToWorkWith));

            sql.AppendFormat("WHERE T0.CardCode = @CardCode");
            sql.AppendFormat("ORDER BY T0.CreateDate DESC");
        }

        /// <summary>
        /// Activities use the contact date, not a creation date, as their timeline date, and
        /// ClgCode serves as both key and number.
        /// </summary>
        private static void GetActivitySql(TimelineRequest request, SqlBuilder sql)
        {
            sql.AppendFormat("SELECT TOP 10 ");
            // The object type is a literal because it is not read from the table; GetObjects casts
            // it like any other value.
            sql.AppendFormat("33 AS ObjectType,");
            sql.AppendFormat("T0.CntctDate AS Date,");
            sql.AppendFormat("T1.U_NAME AS CreatedBy,");
            sql.AppendFormat("CAST(T0.ClgCode AS NVARCHAR(254)) AS PrimaryKey,");
            sql.AppendFormat("T0.ClgCode AS Number,");
            sql.AppendFormat("T0.Details AS Description,");
            // The three flag columns are combined into one Status value, so readers of Status
            // receive them together in that order.
            sql.AppendFormat("T0.Closed+T0.tentative+T0.inactive AS Status");

            sql.AppendFormat("FROM [{0}].dbo.OCLG T0 ", EscapeIdentifier(request.DatabaseToWorkWith));
            sql.AppendFormat("JOIN [{0}].dbo.OUSR T1 ON T0.UserSign = T1.INTERNAL_K", EscapeIdentifier(request.DatabaseToWorkWith));

            sql.AppendFormat("WHERE T0.CardCode = @CardCode");
            sql.AppendFormat("ORDER BY T0.CntctDate DESC");
        }

        /// <summary>
        /// Column order and aliases match every real source so it can head the UNION; its -999 type
        /// is what lets GetObjects discard it.
        /// </summary>
        private static string GetDummySql()
        {
            return "SELECT -999 AS ObjectType, null AS Date, NULL AS CreatedBy, " +
                "NULL AS PrimaryKey, 0 AS Number, NULL AS Description, NULL AS Status";
        }

        /// <summary>
        /// Opportunities are dated by OpenDate and numbered by OpprId, and take a literal object
        /// type like activities.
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

            sql.AppendFormat("FROM [{0}].dbo.OOPR T0 ", EscapeIdentifier(request.DatabaseToWorkWith));
            sql.AppendFormat("JOIN [{0}].dbo.OUSR T1 ON T0.UserSign = T1.INTERNAL_K", EscapeIdentifier(request.DatabaseToWorkWith));

            sql.AppendFormat("WHERE T0.CardCode = @CardCode");
            sql.AppendFormat("ORDER BY T0.OpenDate DESC");
        }

        /// <summary>
        /// Wraps the shared document select as one UNION ALL branch; the table name doubles as the
        /// derived-table alias, e.g. ") OQUT".
        /// </summary>
        private static void GetDocumentSql(TimelineRequest request, SqlBuilder sql, string table)
        {
            sql.AppendFormat("UNION ALL");
            sql.AppendFormat("SELECT * FROM ");
            sql.AppendFormat("(");

            GetDocumentSqlSelectPart(request, sql, table);

            // Distinct aliases per table matter because two document sources can appear in the
            // same batch, such as OQUT and ORDR.
            sql.AppendFormat(") {0}", table);
        }

        /// <summary>
        /// All six document tables (OQUT, ORDR, OINV, OPQT, OPOR, OPCH) share these columns, so one
        /// builder serves them; Description holds NumAtCard and Status holds DocStatus.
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

            // Only the database name is escaped; the table name is inserted as passed, which here
            // is always one of the six fixed names from the callers.
            sql.AppendFormat("FROM [{0}].dbo.{1} T0 ", EscapeIdentifier(request.DatabaseToWorkWith), table);
            sql.AppendFormat("JOIN [{0}].dbo.OUSR T1 ON T0.UserSign = T1.INTERNAL_K", EscapeIdentifier(request.DatabaseToWorkWith));

            sql.AppendFormat("WHERE T0.CardCode = @CardCode");
            // Ordering before TOP 10 keeps each document source to its ten newest rows, the same
            // per-source limit every other builder uses.
            sql.AppendFormat("ORDER BY T0.CreateDate DESC");
        }
    }
}
