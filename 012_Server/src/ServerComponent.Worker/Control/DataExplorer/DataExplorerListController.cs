/*
 * Builds and runs three kinds of data explorer list queries: sales and purchase documents,
 * opportunities and activities, each capped at 1000 rows. Get dispatches on the request type to
 * one private method. That method assembles SQL text fragment by fragment in a builder from
 * _sqlHelper, while the request values go into a DataLayerCommand as parameters. Apart from the
 * table picked from the type, the database name is the only request value placed in the SQL text,
 * and it is bracketed after EscapeIdentifier. Rows are read through _dataLayerInstance, mapped to
 * model objects and returned with the database name and the row cap.
 */
using System;
using System.Collections.Generic;
using Elderix.Utilities.ADO;
using Common.Mappers;
using Common.Model;
using Common.Model.DataExplorer;
using Connector.Web.Shared.Model;
using SBO.DataAccess;
using ServerComponent.Shared.Model;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control.DataExplorer
{
    /// <summary>
    /// Serves DataExplorerListRequest through IDataGetController and keeps no per-request state, so
    /// each Get call builds its own command and builder.
    /// </summary>
    public class DataExplorerListController : IDataGetController<DataExplorerListRequest, DataExplorerListResponse>
    {
        /// <summary>
        /// Runs every query, and is also passed to a new UserIdentificationController on each user
        /// lookup.
        /// </summary>
        private readonly IDataLayerInstance _dataLayerInstance;
        /// <summary>
        /// Built from the same data layer in the constructor and only used to start a fresh SQL
        /// builder for each query.
        /// </summary>
        private readonly SqlHelper _sqlHelper;

        public DataExplorerListController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
        }

        /// <summary>
        /// Chooses the query by request.Type. Activities and Opportunities have their own queries,
        /// and the ten document types share one query whose table is picked from the type. Any
        /// other value throws ArgumentOutOfRangeException, so a new list type needs a case here as
        /// well as a query.
        /// </summary>
        public DataExplorerListResponse Get(HeaderPacket header, DataExplorerListRequest request)
        {
            switch (request.Type)
            {
                case DataExplorerListType.Activities:
                    return GetDataActivities(request);
                case DataExplorerListType.Opportunities:
                    return GetDataOpportunities(request);
                case DataExplorerListType.Quotations:
                case DataExplorerListType.Orders:
                case DataExplorerListType.Deliveries:
                case DataExplorerListType.Invoices:
                case DataExplorerListType.CreditNotes:
                case DataExplorerListType.Reservations:
                case DataExplorerListType.PurchaseOrders:
                case DataExplorerListType.GoodsReceiptPO:
                case DataExplorerListType.ReturnRequest:
                case DataExplorerListType.PurchaseInvoice:
                    return GetDataSalesAndPurchaseDocuments(request);
                default:
                    throw new ArgumentOutOfRangeException("request");
            }
        }

        /// <summary>
        /// Doubles every closing bracket so the name stays inside the [ ] it is wrapped in: a]b
        /// becomes a]]b, giving [a]]b]. A null name is returned as null, and opening brackets are
        /// left as they are.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            return name == null ? null : name.Replace("]", "]]");
        }

        /// <summary>
        /// Lists sales or purchase documents whose DocDueDate falls in the request's range,
        /// optionally restricted to the user's salesperson, a status and a search term, ordered by
        /// due date and then CardCode. The header table comes from ObjectTypeToTableHelper for
        /// request.Type. The contact name is joined from OCPR with a LEFT JOIN, so documents
        /// without a contact still appear.
        /// </summary>
        private DataExplorerListResponse GetDataSalesAndPurchaseDocuments(DataExplorerListRequest request)
        {
            var databaseToWorkWith = request.DatabaseToWorkWith;
            var escapedDatabase = EscapeIdentifier(databaseToWorkWith);

            var items = new List<DataExplorerSalesPurchaseDocument>();

            var command = new DataLayerCommand(string.Empty);

            var builder = _sqlHelper.InitializeSqlBuilder();

            // Used both in the TOP clause and in the response, so the caller receives the cap that
            // limited the result; the text starts SELECT TOP 1000.
            var topResult = 1000;
            builder.AppendFormat("SELECT TOP " + topResult);
            builder.AppendFormat("T0.DocEntry,");
            builder.AppendFormat("T0.DocNum,");
            builder.AppendFormat("T0.DocStatus,");
            builder.AppendFormat("T0.CardCode,");
            builder.AppendFormat("T0.CardName,");
            builder.AppendFormat("T0.DocDate,");
            builder.AppendFormat("T0.DocDueDate,");
            builder.AppendFormat("T0.NumAtCard,");
            builder.AppendFormat("T0.DocTotal,");
            builder.AppendFormat("T0.DocTotalFC,");
            builder.AppendFormat("T0.DocCur,");
            builder.AppendFormat("T1.Name AS 'ContactPerson'");
            builder.AppendFormat("FROM [{0}].dbo.{1} T0 WITH (NOLOCK)", escapedDatabase, ObjectTypeToTableHelper.GetTableFromObjectType(request.Type));
            builder.AppendFormat("LEFT JOIN [{0}].dbo.OCPR T1 WITH (NOLOCK) ON T0.CntctCode = T1.CntctCode", escapedDatabase);
            // Always-true condition, so every optional filter below can begin with AND whichever
            // of them are added.
            builder.AppendFormat("WHERE 1=1");

            // A null, empty or whitespace user code adds no salesperson filter, so documents of
            // all salespeople are listed.
            if (!string.IsNullOrWhiteSpace(request.LoggedInUserCode))
            {
                // Bind salesperson to current user
                var userObject = new UserIdentificationController(_dataLayerInstance).GetUserIdentificationObject(databaseToWorkWith, request.LoggedInUserCode);
                // Throws rather than continuing without the salesperson filter when the code
                // cannot be resolved.
                if (userObject == null)
                {
                    throw new Exception("Could not find useridentification for user '" + request.LoggedInUserCode + "'. Please check that user is properly bound to Employee (and sales employee in SAP Business One)");
                }

                builder.AppendFormat("AND T0.SlpCode = @SlpCode");
                command.AddParameter("@SlpCode", userObject.SalesPersonId);
            }

            // Perform 'between' query
            builder.AppendFormat("AND T0.DocDueDate BETWEEN @FromDate AND @ToDate");
            // BETWEEN is inclusive at both ends, so documents due exactly on FromDate or on ToDate
            // are included.
            command.AddParameter("@FromDate", request.FromDate.EnsureSqlSafeDateTime(), DateTimeParameterOptions.DateOnly);
            command.AddParameter("@ToDate", request.ToDate.EnsureSqlSafeDateTime(), DateTimeParameterOptions.DateOnly);

            // Only OnlyOpened (O) and OnlyClosed (C) add a condition; every other StatusEnum value
            // leaves documents of any status in the list.
            switch (request.StatusEnum)
            {
                case StatusEnum.OnlyOpened:
                    builder.AppendFormat("AND T0.DocStatus = @Status");
                    command.AddParameter("@Status", "O");
                    break;
                case StatusEnum.OnlyClosed:
                    builder.AppendFormat("AND T0.DocStatus = @Status");
                    command.AddParameter("@Status", "C");
                    break;
            }

            if (!string.IsNullOrWhiteSpace(request.SearchTerm))
            {
                // Search is active, append further sql statement
                builder.AppendFormat("AND (");
                // DocNum is numeric, so it is cast to text to be matched by LIKE. With wildcards
                // on both sides the term matches anywhere, so 12 finds DocNum 3120.
                builder.AppendFormat("CAST(T0.DocNum AS NVARCHAR(100)) LIKE '%'+@SearchTerm+'%' OR");
                builder.AppendFormat("T0.CardCode LIKE '%'+@SearchTerm+'%' OR");
                builder.AppendFormat("T0.CardName LIKE '%'+@SearchTerm+'%' OR");
                builder.AppendFormat("T0.NumAtCard LIKE '%'+@SearchTerm+'%'");
                builder.AppendFormat(")");
                // Asterisks are removed before binding, so *12* searches for 12. A term made only
                // of asterisks becomes empty, and '%'+''+'%' then matches every non-null value in
                // these columns.
                command.AddParameter("@SearchTerm", request.SearchTerm.Replace("*", ""));
            }

            // Order by
            builder.AppendFormat("ORDER BY T0.DocDueDate, T0.CardCode");

            // The parameters were added alongside each fragment, so the text is set only once all
            // conditions have been appended.
            command.CommandText = builder.ToString();


            // Disposed after the loop, so every row is copied into a model object before that.
            using (var rdr = _dataLayerInstance.GetRecords(command))
            {
                foreach (var row in rdr.Rows)
                {
                    var docEntry = row.GetValueAsInteger("DocEntry");
                    var docNum = row.GetValueAsInteger("DocNum");
                    var docStatus = row.GetValueAsString("DocStatus");
                    var cardCode = row.GetValueAsString("CardCode");
                    var cardName = row.GetValueAsString("CardName");
                    var docDate = row.GetValueAsDateTime("DocDate");
                    var docDueDate = row.GetValueAsDateTime("DocDueDate");
                    var numAtCard = row.GetValueAsString("NumAtCard");
                    var docTotal = row.GetValueAsDecimal("DocTotal");
                    var docTotalFC = row.GetValueAsDecimal("DocTotalFC");
                    var docCur = row.GetValueAsString("DocCur");

                    // request.Type is converted to ObjectType by its underlying numeric value.
                    items.Add(new DataExplorerSalesPurchaseDocument(
                        (ObjectType)request.Type, docEntry, docNum, docStatus, cardCode, cardName, docDate, docDueDate,
                        numAtCard, docTotal, docTotalFC, docCur
                        ));
                }
            }

            // Return to sender
            return new DataExplorerListResponse(request.DatabaseToWorkWith, items, topResult, request.Type);
        }

        /// <summary>
        /// Lists opportunities whose PredDate falls in the range, ordered by PredDate and then
        /// CardCode. The salesperson name comes from OSLP through LastSlp, and the step description
        /// comes from OOST through StepLast. Both are LEFT JOINs, so a missing link gives no name
        /// rather than dropping the row.
        /// </summary>
        private DataExplorerListResponse GetDataOpportunities(DataExplorerListRequest request)
        {
            var databaseToWorkWith = request.DatabaseToWorkWith;
            var escapedDatabase = EscapeIdentifier(databaseToWorkWith);

            var items = new List<DataExplorerOpportunity>();

            var command = new DataLayerCommand(string.Empty);

            var builder = _sqlHelper.InitializeSqlBuilder();

            var topResult = 1000;
            builder.AppendFormat("SELECT TOP " + topResult);
            builder.AppendFormat("T0.OpprId,");
            builder.AppendFormat("T0.Name,");
            builder.AppendFormat("T0.CardCode,");
            builder.AppendFormat("T0.CardName,");
            builder.AppendFormat("T1.SlpName,");
            builder.AppendFormat("T2.Descript AS 'LastStep',");
            builder.AppendFormat("T0.Status,");
            builder.AppendFormat("T0.CloPrcnt,");
            builder.AppendFormat("T0.MaxSumLoc,");
            builder.AppendFormat("T0.PredDate");
            builder.AppendFormat("FROM");
            builder.AppendFormat("[{0}].dbo.OOPR T0 WITH (NOLOCK)", escapedDatabase);
            builder.AppendFormat("LEFT JOIN [{0}].dbo.OSLP T1 WITH (NOLOCK) ON T0.LastSlp = T1.SlpCode", escapedDatabase);
            builder.AppendFormat("LEFT JOIN [{0}].dbo.OOST T2 WITH (NOLOCK) ON T0.StepLast = T2.Num", escapedDatabase);
            builder.AppendFormat("WHERE 1=1");

            // Filters on T0.SlpCode, while the name shown comes from LastSlp. With no user code,
            // opportunities of all salespeople are returned.
            if (!string.IsNullOrWhiteSpace(request.LoggedInUserCode))
            {
                // Bind salesperson to current user
                var userObject = new UserIdentificationController(_dataLayerInstance).GetUserIdentificationObject(databaseToWorkWith, request.LoggedInUserCode);
                if (userObject == null)
                {
                    throw new Exception("Could not find useridentification for user '" + request.LoggedInUserCode + "'. Please check that user is properly bound to Employee (and sales employee in SAP Business One)");
                }

                builder.AppendFormat("AND T0.SlpCode = @SlpCode");
                command.AddParameter("@SlpCode", userObject.SalesPersonId);
            }

            // Perform 'between' query
            builder.AppendFormat("AND T0.PredDate BETWEEN @FromDate AND @ToDate");
            command.AddParameter("@FromDate", request.FromDate.EnsureSqlSafeDateTime(), DateTimeParameterOptions.DateOnly);
            command.AddParameter("@ToDate", request.ToDate.EnsureSqlSafeDateTime(), DateTimeParameterOptions.DateOnly);

            // Opportunities use their own codes: OnlyOpened maps to O, OnlyWon to W and OnlyLost
            // to L. Any other value, OnlyClosed included, adds no filter.
            switch (request.StatusEnum)
            {
                case StatusEnum.OnlyOpened:
                    builder.AppendFormat("AND T0.Status = @Status");
                    command.AddParameter("@Status", "O");
                    break;
                case StatusEnum.OnlyWon:
                    builder.AppendFormat("AND T0.Status = @Status");
                    command.AddParameter("@Status", "W");
                    break;
                case StatusEnum.OnlyLost:                    
                    builder.AppendFormat("AND T0.Status = @Status");
                    command.AddParameter("@Status", "L");
                    break;
            }

            if (!string.IsNullOrWhiteSpace(request.SearchTerm))
            {
                // Search is active, append further sql statement
                builder.AppendFormat("AND (");
                // Same substring search as for documents, with the opportunity id cast to text and
                // the opportunity Name in place of NumAtCard.
                builder.AppendFormat("CAST(T0.OpprId AS NVARCHAR(100)) LIKE '%'+@SearchTerm+'%' OR");
                builder.AppendFormat("T0.CardCode LIKE '%'+@SearchTerm+'%' OR");
                builder.AppendFormat("T0.CardName LIKE '%'+@SearchTerm+'%' OR");
                builder.AppendFormat("T0.Name LIKE '%'+@SearchTerm+'%'");
                builder.AppendFormat(")");
                command.AddParameter("@SearchTerm", request.SearchTerm.Replace("*", ""));
            }

            // Order by
            builder.AppendFormat("ORDER BY T0.PredDate, T0.CardCode");

            command.CommandText = builder.ToString();

            using (var rdr = _dataLayerInstance.GetRecords(command))
            {
                foreach (var row in rdr.Rows)
                {
                    var opprId = row.GetValueAsInteger("OpprId");
                    var name = row.GetValueAsString("Name");
                    var status = row.GetValueAsString("Status");
                    var cardCode = row.GetValueAsString("CardCode");
                    var cardName = row.GetValueAsString("CardName");                    
                    var salespersonName = row.GetValueAsString("SlpName");
                    var lastStep = row.GetValueAsString("LastStep");
                    var closePercentage = row.GetValueAsDecimal("CloPrcnt");
                    var maxSumLoc = row.GetValueAsDecimal("MaxSumLoc");
                    var potentialDate = row.GetValueAsDateTime("PredDate");

                    items.Add(new DataExplorerOpportunity(
                        opprId, name, status, cardCode, cardName,
                        salespersonName, lastStep, closePercentage, maxSumLoc,
                        potentialDate
                        ));
                }
            }

            // Return to sender
            return new DataExplorerListResponse(databaseToWorkWith, items, topResult);
        }

        /// <summary>
        /// Lists activities whose Recontact date falls in the range, each with its time of day
        /// taken from BeginTime, ordered by date, start time and CardCode. The inner JOIN to OCRD
        /// supplies the customer name, so an activity whose CardCode has no OCRD row is not listed.
        /// Contact, type and subject come from LEFT JOINs and may be empty.
        /// </summary>
        private DataExplorerListResponse GetDataActivities(DataExplorerListRequest request)
        {
            var databaseToWorkWith = request.DatabaseToWorkWith;
            var escapedDatabase = EscapeIdentifier(databaseToWorkWith);
            
            var items = new List<DataExplorerActivity>();

            var command = new DataLayerCommand(string.Empty);

            var builder = _sqlHelper.InitializeSqlBuilder();

            var topResult = 1000;
            builder.AppendFormat("SELECT TOP " + topResult);
            builder.AppendFormat("T0.ClgCode,");
            builder.AppendFormat("T0.CardCode,");
            builder.AppendFormat("T1.CardName,");
            builder.AppendFormat("T0.Recontact,");
            builder.AppendFormat("T0.Tel,");
            builder.AppendFormat("T0.BeginTime,");
            builder.AppendFormat("T0.Action,");
            builder.AppendFormat("T2.Name AS ContactPerson,");
            builder.AppendFormat("T0.Details,");
            // Resolve handled by
            builder.AppendFormat("CASE ");
            builder.AppendFormat("WHEN T0.AttendUser IS NOT NULL THEN (SELECT MAX(TS0.U_NAME) FROM [{0}].dbo.OUSR TS0 WITH (NOLOCK) WHERE TS0.INTERNAL_K = T0.AttendUser)", escapedDatabase);
            builder.AppendFormat("WHEN T0.AttendEmpl IS NOT NULL THEN (SELECT MAX(TS0.firstName+' '+TS0.lastName) FROM [{0}].dbo.OHEM TS0 WITH (NOLOCK) WHERE TS0.empID = T0.AttendEmpl)", escapedDatabase);
            builder.AppendFormat("ELSE '???'");
            builder.AppendFormat("END AS 'HandledBy',");
            builder.AppendFormat("T3.Name AS 'Type',");
            builder.AppendFormat("T4.Name AS 'Subject'");
            builder.AppendFormat("FROM [{0}].dbo.OCLG T0 WITH (NOLOCK)", escapedDatabase);
            builder.AppendFormat("JOIN [{0}].dbo.OCRD T1  WITH (NOLOCK) ON T0.CardCode = T1.CardCode", escapedDatabase);
            builder.AppendFormat("LEFT JOIN [{0}].dbo.OCPR T2 WITH (NOLOCK) ON T0.CntctCode = T2.CntctCode", escapedDatabase);
            builder.AppendFormat("LEFT JOIN [{0}].dbo.OCLT T3 WITH (NOLOCK) ON T0.CntctType = T3.Code", escapedDatabase);
            builder.AppendFormat("LEFT JOIN [{0}].dbo.OCLS T4 WITH (NOLOCK) ON T0.CntctSbjct = T4.Code", escapedDatabase);
            builder.AppendFormat("WHERE 1=1");
            // Unlike the other two lists, the date filter comes before the user filter; the order
            // of AND conditions does not change the result.
            builder.AppendFormat("AND T0.Recontact BETWEEN @FromDate AND @ToDate");
            command.AddParameter("@FromDate", request.FromDate.EnsureSqlSafeDateTime(), DateTimeParameterOptions.DateOnly);
            command.AddParameter("@ToDate", request.ToDate.EnsureSqlSafeDateTime(), DateTimeParameterOptions.DateOnly);

            // Matches activities attended either by the user's own user id or by the employee id,
            // so both ways of assigning an activity are found. With no user code, activities of
            // everyone are listed.
            if (!string.IsNullOrWhiteSpace(request.LoggedInUserCode))
            {
                // Bind attending user or employee to current user
                var userObject = new UserIdentificationController(_dataLayerInstance).GetUserIdentificationObject(databaseToWorkWith, request.LoggedInUserCode);
                if (userObject == null)
                {
                    throw new Exception("Could not find useridentification for user '" + request.LoggedInUserCode + "'. Please check that user is properly bound to Employee (and sales employee in SAP Business One)");
                 }

                builder.AppendFormat("AND (T0.AttendUser = @User OR T0.AttendEmpl = @Employee)");
                command.AddParameter("@User", userObject.UserId);
                command.AddParameter("@Employee", userObject.EmployeeId);
            }

            // Activity status is the Closed flag: OnlyOpened maps to N and OnlyClosed to Y. Any
            // other value adds no filter.
            switch (request.StatusEnum)
            {
                case StatusEnum.OnlyOpened:
                    builder.AppendFormat("AND T0.Closed = @Status");
                    command.AddParameter("@Status", "N");
                    break;
                case StatusEnum.OnlyClosed:
                    builder.AppendFormat("AND T0.Closed = @Status");
                    command.AddParameter("@Status", "Y");
                    break;
            }

            if (!string.IsNullOrWhiteSpace(request.SearchTerm))
            {
                // Search is active, append further sql statement
                builder.AppendFormat("AND (");
                // The search also covers contact name, Details and Notes; Notes is searched even
                // though it is not selected.
                builder.AppendFormat("CAST(T0.ClgCode AS NVARCHAR(100)) LIKE '%'+@SearchTerm+'%' OR");
                builder.AppendFormat("T0.CardCode LIKE '%'+@SearchTerm+'%' OR");
                builder.AppendFormat("T1.CardName LIKE '%'+@SearchTerm+'%' OR");
                builder.AppendFormat("T2.Name LIKE '%'+@SearchTerm+'%' OR");
                builder.AppendFormat("T0.Details LIKE '%'+@SearchTerm+'%' OR");
                builder.AppendFormat("T0.Notes LIKE '%'+@SearchTerm+'%'");
                builder.AppendFormat(")");
                command.AddParameter("@SearchTerm", request.SearchTerm.Replace("*", ""));
            }

            // Order by
            builder.AppendFormat("ORDER BY T0.Recontact, T0.BeginTime, T0.CardCode");

            command.CommandText = builder.ToString();

            using (var rdr = _dataLayerInstance.GetRecords(command))
            {
                foreach (var row in rdr.Rows)
                {
                    var clgCode = row.GetValueAsInteger("ClgCode");
                    var recontact = row.GetValueAsDateTime("Recontact");
                    
                    // Recontact holds the date, and the hour and minute parsed from BeginTime are
                    // added to it. A Recontact at midnight with a BeginTime giving Hour 14 and
                    // Minute 30 becomes 14:30 that day. Only Hour and Minute are used.
                    var beginTime = B1Time.GetB1TimeFromString(row.GetValueAsString("BeginTime"));
                    recontact = recontact.AddHours(beginTime.Hour).AddMinutes(beginTime.Minute);

                    var handledBy = row.GetValueAsString("HandledBy");
                    var action = row.GetValueAsString("Action");
                    var type = row.GetValueAsString("Type");
                    var subject = row.GetValueAsString("Subject");
                    var tel = row.GetValueAsString("Tel");
                    var cardCode = row.GetValueAsString("CardCode");
                    var cardName = row.GetValueAsString("CardName");
                    var contactPerson = row.GetValueAsString("ContactPerson");
                    var details = row.GetValueAsString("Details");

                    items.Add(new DataExplorerActivity(
                        clgCode, recontact, handledBy, action, type, subject, tel,
                        cardCode, cardName, contactPerson, details));
                }
            }

            // Return to sender
            return new DataExplorerListResponse(databaseToWorkWith, items, topResult);
        }

    }
}
