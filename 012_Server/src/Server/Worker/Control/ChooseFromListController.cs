/*
 * Answers choose-from-list lookups by building one read-only SQL query per lookup kind, running it
 * through the data layer and turning each row into a typed entry inside a ChooseFromListResponse
 * that carries the requested database name. Get picks a private builder from the request's list
 * type. Each builder starts a SqlBuilder from the shared SqlHelper, selects at most 100 rows from
 * tables in the requested database, and adds optional filters after a "WHERE 1=1" base. It then
 * binds the search term and other free strings as command parameters before reading rows. The
 * database name is spliced into every FROM and JOIN through QuoteIdentifier. Item and
 * business-partner lookups add a frozen/valid filter whose text depends on whether the connection
 * is HANA.
 */
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Mappers;
using Common.Model;
using Connector.Web.Shared.Model;
using SBO.DataAccess;
using ServerComponent.Worker.Model;
using System;
using System.Collections.Generic;

namespace ServerComponent.Worker.Control
{
    /// <summary>
    /// Implements the data-get contract for choose-from-list requests; each instance keeps one
    /// data-layer instance for the lifetime of the controller and uses it for every Get call.
    /// </summary>
    public class ChooseFromListController : IDataGetController<ChooseFromListRequest, ChooseFromListResponse>
    {
        /// <summary>
        /// Runs every lookup command, and its Provider decides whether the item and
        /// business-partner builders append the HANA or the SQL Server frozen/valid condition.
        /// </summary>
        readonly IDataLayerInstance _instance;

        /// <summary>
        /// Created once in the constructor from the same instance; each builder calls
        /// InitializeSqlBuilder on it to start a fresh query text.
        /// </summary>
        readonly SqlHelper _sqlHelper;

        public ChooseFromListController(IDataLayerInstance instance)
        {
            _instance = instance;
            _sqlHelper = new SqlHelper(instance);
        }

        /// <summary>
        /// Dispatches on request.ChooseFromListType and returns the builder's response unchanged.
        /// Any list type without a case here throws ArgumentOutOfRangeException, so a new list type
        /// needs both a case and a builder.
        /// </summary>
        public ChooseFromListResponse Get(HeaderPacket header, ChooseFromListRequest request)
        {
            switch (request.ChooseFromListType)
            {
                case ChooseFromListType.BusinessPartner:
                    return GetDataBusinessPartner(request);
                case ChooseFromListType.Document:
                    return GetDataDocument(request);
                case ChooseFromListType.Item:
                    return GetDataItem(request);
                case ChooseFromListType.Payment:
                    return GetDataPayment(request);
                case ChooseFromListType.ProductionOrder:
                    return GetDataProductionOrder(request);
                case ChooseFromListType.Activity:
                    return GetDataActivity(request);
                case ChooseFromListType.Project:
                    return GetDataProject(request);
                case ChooseFromListType.Opportunity:
                    return GetDataOpportunity(request);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Returns up to 100 activities that are not inactive, joined to their business partner,
        /// highest ClgCode first. The employee and user joins are LEFT, so activities with no
        /// attendee still appear. The partner join is inner, so an activity whose CardCode has no
        /// OCRD row is left out.
        /// </summary>
        ChooseFromListResponse GetDataActivity(ChooseFromListRequest request)
        {
            SqlBuilder sqlBuilder = _sqlHelper.InitializeSqlBuilder();
            sqlBuilder.AppendFormat("SELECT TOP 100");
            sqlBuilder.AppendFormat("T0.ClgCode, T0.CntctDate, T1.CardName, T0.Recontact, T0.Details, T0.RecurPat, T0.Action, T0.Notes,");
            // ISNULL turns a missing attendee into -1 and a missing name into an empty string.
            // This gives the row loop a fixed sentinel to test instead of a database NULL.
            sqlBuilder.AppendFormat("ISNULL(T0.AttendEmpl,-1) AS Employee,");
            sqlBuilder.AppendFormat("ISNULL(T0.AttendUser,-1) AS B1User,");
            sqlBuilder.AppendFormat("ISNULL(t2.lastName,'') AS EmployeeName,");
            sqlBuilder.AppendFormat("ISNULL(t3.U_NAME,'') AS UserName");

            sqlBuilder.AppendFormat($"FROM {QuoteIdentifier(request.DatabaseToWorkWith)}.dbo.OCLG T0");
            sqlBuilder.AppendFormat($"JOIN {QuoteIdentifier(request.DatabaseToWorkWith)}.dbo.OCRD T1 ON (T0.CardCode = T1.CardCode)");
            sqlBuilder.AppendFormat($"LEFT JOIN {QuoteIdentifier(request.DatabaseToWorkWith)}.dbo.OHEM T2 ON T0.AttendEmpl = T2.empID");
            sqlBuilder.AppendFormat($"LEFT JOIN {QuoteIdentifier(request.DatabaseToWorkWith)}.dbo.OUSR T3 ON T0.AttendUser = T3.USERID");

            sqlBuilder.AppendFormat("WHERE 1=1");
            sqlBuilder.AppendFormat("AND T0.inactive = 'N'");
            // Only a positive ActivityId narrows the query; zero or a negative value adds no
            // condition. The value is an int and is written straight into the SQL text rather than
            // bound as a parameter.
            if (request.ActivityParameters.ActivityId > 0)
            {
                sqlBuilder.AppendFormat($"AND T0.ClgCode = {request.ActivityParameters.ActivityId}");
            }

            // Name, code and details match case-insensitively anywhere in their text, while the id
            // matches only when the whole term equals its text form. For example, the term "15"
            // finds activity 15 and a partner named "Lot 15", but does not find activity 150
            // through its id.
            if (!string.IsNullOrWhiteSpace(request.SearchTerm))
            {
                sqlBuilder.AppendFormat("AND (");
                sqlBuilder.AppendFormat("UPPER(T1.CardName) LIKE UPPER('%'+@SearchTerm+'%')");
                sqlBuilder.AppendFormat("OR UPPER(T1.CardCode) LIKE UPPER('%'+@SearchTerm+'%')");
                sqlBuilder.AppendFormat("OR UPPER(T0.Details) LIKE UPPER('%'+@SearchTerm+'%')");
                sqlBuilder.AppendFormat("OR CAST(T0.ClgCode AS NVARCHAR(20)) = @SearchTerm");
                sqlBuilder.AppendFormat(")");
            }

            sqlBuilder.AppendFormat("ORDER BY T0.ClgCode DESC");

            IDataLayerCommand command = new DataLayerCommand(sqlBuilder.ToString());
            // The parameter is added under the same whitespace check that placed @SearchTerm in
            // the SQL above. The two checks must stay identical, or the command references a
            // parameter it never declares.
            if (!string.IsNullOrWhiteSpace(request.SearchTerm))
            {
                command.AddParameter("@SearchTerm", request.SearchTerm);
            }

            List<ChooseFromListActivity> entries = new List<ChooseFromListActivity>();
            // The reader is disposed when the loop finishes or throws, before the response is
            // built.
            using (IDataLayerReader reader = _instance.GetRecords(command))
            {
                foreach (IDataLayerReaderRow row in reader.Rows)
                {
                    int code = row.GetValueAsInteger("ClgCode");
                    string cardName = row.GetValueAsString("CardName");
                    string details = row.GetValueAsString("Details");
                    DateTime recontactDate = row.GetValueAsDateTime("Recontact");
                    string actionCode = row.GetValueAsString("Action");
                    string notes = row.GetValueAsString("Notes");
                    DateTime startDateTime = row.GetValueAsDateTime("CntctDate");
                    string recurPat = row.GetValueAsString("RecurPat");

                    int employeeId = row.GetValueAsInteger("Employee");
                    int userId = row.GetValueAsInteger("B1User");
                    string employeeName = row.GetValueAsString("EmployeeName");
                    string userName = row.GetValueAsString("UserName");

                    // The employee is preferred over the user. With Employee 7 and B1User 3 the
                    // entry shows the employee's last name. With Employee -1 and B1User 3 it shows
                    // the user name. With both at -1 it stays empty.
                    string assignedTo = "";
                    if (employeeId != -1)
                    {
                        assignedTo = employeeName;
                    }
                    else if (userId != -1)
                    {
                        assignedTo = userName;
                    }

                    string actionName = ActivityActionCodeToNameHelper.GetName(actionCode);

                    // Recurrence codes are compared after upper-casing, so "d" and "D" both give
                    // Daily. "A" maps to Yearly, and any other value, including an empty one,
                    // leaves None.
                    RecurrenceType recurrencePattern = RecurrenceType.None;
                    switch (recurPat.ToUpperInvariant())
                    {
                        case "D":
                            recurrencePattern = RecurrenceType.Daily;
                            break;
                        case "W":
                            recurrencePattern = RecurrenceType.Weekly;
                            break;
                        case "M":
                            recurrencePattern = RecurrenceType.Monthly;
                            break;
                        case "A":
                            recurrencePattern = RecurrenceType.Yearly;
                            break;
                    }

                    ChooseFromListActivity entry = new ChooseFromListActivity(
                        code,
                        cardName,
                        details,
                        assignedTo,
                        notes,
                        startDateTime,
                        recontactDate,
                        recurrencePattern,
                        actionName);

                    entries.Add(entry);
                }
            }

            // The response echoes the requested database name together with the entries; an empty
            // list means no row matched the filters.
            return new ChooseFromListResponse(request.DatabaseToWorkWith, entries);
        }

        /// <summary>
        /// Returns up to 100 opportunities whose Status is 'O', highest OpprId first. Each comes
        /// with the largest Line value found for it in OPR1.
        /// </summary>
        ChooseFromListResponse GetDataOpportunity(ChooseFromListRequest request)
        {
            SqlBuilder sqlBuilder = _sqlHelper.InitializeSqlBuilder();
            sqlBuilder.AppendFormat("SELECT TOP 100");
            sqlBuilder.AppendFormat("T0.OpprId, T0.Name, T0.CardName,");
            // This line passes the quoted database name as the {0} format argument instead of
            // interpolating it. The correlated subquery yields NULL for an opportunity with no
            // OPR1 rows, because MAX over no rows is NULL.
            sqlBuilder.AppendFormat("(SELECT MAX(TS0.Line) FROM {0}.dbo.OPR1 TS0 WHERE TS0.OpprId = T0.OpprId) AS LastLineId", QuoteIdentifier(request.DatabaseToWorkWith));

            sqlBuilder.AppendFormat($"FROM {QuoteIdentifier(request.DatabaseToWorkWith)}.dbo.OOPR T0");

            sqlBuilder.AppendFormat("WHERE 1=1");
            sqlBuilder.AppendFormat("AND T0.Status = 'O'");
            // Partner name and code and the opportunity name match as case-insensitive substrings;
            // the id matches only on exact equality with the whole term.
            if (!string.IsNullOrWhiteSpace(request.SearchTerm))
            {
                sqlBuilder.AppendFormat("AND (");
                sqlBuilder.AppendFormat("UPPER(T0.CardName) LIKE UPPER('%'+@SearchTerm+'%')");
                sqlBuilder.AppendFormat("OR UPPER(T0.CardCode) LIKE UPPER('%'+@SearchTerm+'%')");
                sqlBuilder.AppendFormat("OR UPPER(T0.Name) LIKE UPPER('%'+@SearchTerm+'%')");
                sqlBuilder.AppendFormat("OR CAST(T0.OpprId AS NVARCHAR(20)) = @SearchTerm");
                sqlBuilder.AppendFormat(")");
            }

            sqlBuilder.AppendFormat("ORDER BY T0.OpprId DESC");

            IDataLayerCommand command = new DataLayerCommand(sqlBuilder.ToString());
            if (!string.IsNullOrWhiteSpace(request.SearchTerm))
            {
                command.AddParameter("@SearchTerm", request.SearchTerm);
            }

            List<ChooseFromListOpportunity> entries = new List<ChooseFromListOpportunity>();
            using (IDataLayerReader reader = _instance.GetRecords(command))
            {
                foreach (IDataLayerReaderRow row in reader.Rows)
                {
                    int opprId = row.GetValueAsInteger("OpprId");
                    string cardName = row.GetValueAsString("CardName");
                    string name = row.GetValueAsString("Name");
                    int lastLineId = row.GetValueAsInteger("LastLineId");

                    var entry = new ChooseFromListOpportunity(
                        opprId,
                        name,
                        cardName,
                        lastLineId);

                    entries.Add(entry);
                }
            }

            return new ChooseFromListResponse(request.DatabaseToWorkWith, entries);
        }

        /// <summary>
        /// Returns up to 100 production orders joined to their item, highest DocEntry first. The
        /// inner join drops any order whose ItemCode has no OITM row.
        /// </summary>
        ChooseFromListResponse GetDataProductionOrder(ChooseFromListRequest request)
        {
            SqlBuilder sqlBuilder = _sqlHelper.InitializeSqlBuilder();
            sqlBuilder.AppendFormat("SELECT TOP 100");
            sqlBuilder.AppendFormat("T0.DocEntry,");
            sqlBuilder.AppendFormat("T0.DocNum,");
            sqlBuilder.AppendFormat("T0.ItemCode,");
            sqlBuilder.AppendFormat("T1.ItemName,");
            sqlBuilder.AppendFormat("T0.Status,");
            sqlBuilder.AppendFormat("T0.DueDate");

            sqlBuilder.AppendFormat($"FROM {QuoteIdentifier(request.DatabaseToWorkWith)}.dbo.OWOR T0");
            sqlBuilder.AppendFormat($"JOIN {QuoteIdentifier(request.DatabaseToWorkWith)}.dbo.OITM T1 ON T0.ItemCode = T1.ItemCode");

            sqlBuilder.AppendFormat("WHERE 1=1");
            // A null Status returns orders of every status. Otherwise ProductionOrderStatusHelper
            // turns the enum into its code, which is written as a quoted literal. For each row,
            // the same helper's StringToEnum turns the Status column back into the enum.
            if (request.ProductionOrderParameters.Status.HasValue)
            {
                sqlBuilder.AppendFormat("AND T0.Status = N'{0}'", new ProductionOrderStatusHelper().EnumToString(request.ProductionOrderParameters.Status.Value));
            }

            // DocNum and DocEntry must equal the whole term, while item code and item name match
            // as case-insensitive substrings.
            if (!string.IsNullOrWhiteSpace(request.SearchTerm))
            {
                sqlBuilder.AppendFormat("AND (");
                sqlBuilder.AppendFormat("CAST(T0.DocNum AS NVARCHAR(20)) = @SearchTerm OR");
                sqlBuilder.AppendFormat("CAST(T0.DocEntry AS NVARCHAR(20)) = @SearchTerm OR");
                sqlBuilder.AppendFormat("UPPER(T0.ItemCode) LIKE UPPER('%'+@SearchTerm+'%') OR");
                sqlBuilder.AppendFormat("UPPER(T1.ItemName) LIKE UPPER('%'+@SearchTerm+'%')");
                sqlBuilder.AppendFormat(")");
            }

            sqlBuilder.AppendFormat("ORDER BY T0.DocEntry DESC");

            IDataLayerCommand command = new DataLayerCommand(sqlBuilder.ToString());
            if (!string.IsNullOrWhiteSpace(request.SearchTerm))
            {
                command.AddParameter("@SearchTerm", request.SearchTerm);
            }

            List<ChooseFromListProductionOrder> entries = new List<ChooseFromListProductionOrder>();
            using (IDataLayerReader reader = _instance.GetRecords(command))
            {
                foreach (IDataLayerReaderRow row in reader.Rows)
                {
                    int docEntry = row.GetValueAsInteger("DocEntry");
                    int docNum = row.GetValueAsInteger("DocNum");
                    string itemCode = row.GetValueAsString("ItemCode");
                    string itemName = row.GetValueAsString("ItemName");

                    string status = row.GetValueAsString("Status");
                    ProductionOrderStatus productionOrderStatus = new ProductionOrderStatusHelper().StringToEnum(status);

                    DateTime dueDate = row.GetValueAsDateTime("DueDate");

                    var entry = new ChooseFromListProductionOrder(
                        docEntry,
                        docNum,
                        productionOrderStatus,
                        itemCode,
                        itemName,
                        dueDate);

                    entries.Add(entry);
                }
            }

            return new ChooseFromListResponse(request.DatabaseToWorkWith, entries);
        }

        /// <summary>
        /// Lists incoming or outgoing payments from ORCT or OVPM, chosen by
        /// PaymentParameters.ObjectType. Any other object type throws before a query is built. Rows
        /// come back highest DocEntry first, at most 100, with no status filter.
        /// </summary>
        ChooseFromListResponse GetDataPayment(ChooseFromListRequest request)
        {
            string tableName;
            switch (request.PaymentParameters.ObjectType)
            {
                case PaymentDocumentObjectType.IncomingPayment:
                    tableName = "ORCT";
                    break;
                case PaymentDocumentObjectType.OutgoingPayment:
                    tableName = "OVPM";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            SqlBuilder sqlBuilder = _sqlHelper.InitializeSqlBuilder();
            sqlBuilder.AppendFormat("SELECT TOP 100");
            sqlBuilder.AppendFormat("T0.DocEntry,");
            sqlBuilder.AppendFormat("T0.DocNum,");
            sqlBuilder.AppendFormat("T0.CardName,");
            sqlBuilder.AppendFormat("T0.DocDate,");
            sqlBuilder.AppendFormat("T0.DocDueDate");

            // tableName holds one of the two fixed literals from the switch above, so only the
            // database name goes through QuoteIdentifier here.
            sqlBuilder.AppendFormat($"FROM {QuoteIdentifier(request.DatabaseToWorkWith)}.dbo.{tableName} T0");

            sqlBuilder.AppendFormat("WHERE 1=1");
            // CardCode and CardName are substring matches, while DocNum and DocEntry need the
            // whole term. For example, "12" finds DocNum 12 but not DocNum 120 through its number.
            if (!string.IsNullOrWhiteSpace(request.SearchTerm))
            {
                sqlBuilder.AppendFormat("AND (");
                sqlBuilder.AppendFormat("CAST(T0.DocNum AS NVARCHAR(20)) = @SearchTerm OR");
                sqlBuilder.AppendFormat("CAST(T0.DocEntry AS NVARCHAR(20)) = @SearchTerm OR");
                sqlBuilder.AppendFormat("UPPER(T0.CardCode) LIKE UPPER('%'+@SearchTerm+'%') OR");
                sqlBuilder.AppendFormat("UPPER(T0.CardName) LIKE UPPER('%'+@SearchTerm+'%')");
                sqlBuilder.AppendFormat(")");
            }

            sqlBuilder.AppendFormat("ORDER BY T0.DocEntry DESC");

            IDataLayerCommand command = new DataLayerCommand(sqlBuilder.ToString());
            if (!string.IsNullOrWhiteSpace(request.SearchTerm))
            {
                command.AddParameter("@SearchTerm", request.SearchTerm);
            }

            List<ChooseFromListPayment> entries = new List<ChooseFromListPayment>();
            using (IDataLayerReader reader = _instance.GetRecords(command))
            {
                foreach (IDataLayerReaderRow row in reader.Rows)
                {
                    int docEntry = row.GetValueAsInteger("DocEntry");
                    int docNum = row.GetValueAsInteger("DocNum");
                    string cardName = row.GetValueAsString("CardName");
                    DateTime docDate = row.GetValueAsDateTime("DocDate");
                    DateTime docDueDate = row.GetValueAsDateTime("DocDueDate");

                    var entry = new ChooseFromListPayment(docEntry, docNum, cardName, docDate, docDueDate);

                    entries.Add(entry);
                }
            }

            return new ChooseFromListResponse(request.DatabaseToWorkWith, entries);
        }

        /// <summary>
        /// Returns up to 100 items from OITM, filtered by the frozen/valid condition and the
        /// optional item flags. There is no ORDER BY, so when more than 100 items match, the
        /// database decides which ones come back.
        /// </summary>
        ChooseFromListResponse GetDataItem(ChooseFromListRequest request)
        {
            ChooseFromListItemParameter itemParameter = request.ItemParameters;
            SqlBuilder sqlBuilder = _sqlHelper.InitializeSqlBuilder();
            sqlBuilder.AppendFormat("SELECT TOP 100");
            sqlBuilder.AppendFormat("T0.ItemCode,");
            sqlBuilder.AppendFormat("T0.ItemName,");
            sqlBuilder.AppendFormat("T0.OnHand");

            sqlBuilder.AppendFormat($"FROM {QuoteIdentifier(request.DatabaseToWorkWith)}.dbo.OITM T0");

            sqlBuilder.AppendFormat("WHERE 1=1");
            // HANA connections get the flag-only condition and every other provider gets the
            // date-aware one. Both strings start with AND, so they attach directly after "WHERE
            // 1=1".
            if (_instance.Provider.IsHanaConnection)
            {
                sqlBuilder.AppendFormat(FrozenAndValidConditionHana());
            }
            else
            {
                sqlBuilder.AppendFormat(FrozenAndValidCondition());
            }

            // Each nullable flag acts as a three-way switch: null adds nothing, true compares the
            // column with 'Y', and false compares it with 'N'. So false asks for items that are
            // explicitly not of that kind.
            if (itemParameter.InventoryItem.HasValue)
            {
                sqlBuilder.AppendFormat("AND T0.InvntItem = N'{0}'", itemParameter.InventoryItem.Value ? "Y" : "N");
            }

            if (itemParameter.SalesItem.HasValue)
            {
                sqlBuilder.AppendFormat("AND T0.SellItem = N'{0}'", itemParameter.SalesItem.Value ? "Y" : "N");
            }

            if (itemParameter.PurchaseItem.HasValue)
            {
                sqlBuilder.AppendFormat("OR T0.PrchseItem = N'{0}'", itemParameter.PurchaseItem.Value ? "Y" : "N");
            }

            // Item code and name match as case-insensitive substrings; the term is bound as
            // @SearchTerm when the command is created.
            if (!string.IsNullOrWhiteSpace(request.SearchTerm))
            {
                sqlBuilder.AppendFormat("AND (");
                sqlBuilder.AppendFormat("UPPER(T0.ItemCode) LIKE UPPER('%'+@SearchTerm+'%') OR");
                sqlBuilder.AppendFormat("UPPER(T0.ItemName) LIKE UPPER('%'+@SearchTerm+'%')");
                sqlBuilder.AppendFormat(")");
            }

            IDataLayerCommand command = new DataLayerCommand(sqlBuilder.ToString());
            if (!string.IsNullOrWhiteSpace(request.SearchTerm))
            {
                command.AddParameter("@SearchTerm", request.SearchTerm);
            }

            List<ChooseFromListItem> entries = new List<ChooseFromListItem>();
            using (IDataLayerReader reader = _instance.GetRecords(command))
            {
                foreach (IDataLayerReaderRow row in reader.Rows)
                {
                    string itemCode = row.GetValueAsString("ItemCode");
                    string itemName = row.GetValueAsString("ItemName");
                    decimal onHand = row.GetValueAsDecimal("OnHand");

                    var entry = new ChooseFromListItem(itemCode, itemName, onHand);

                    entries.Add(entry);
                }
            }

            return new ChooseFromListResponse(request.DatabaseToWorkWith, entries);
        }

        /// <summary>
        /// Returns up to 100 active projects, with no ORDER BY. Code and Name, when given, must
        /// match exactly and are ANDed with the search term. For example, Code "P01" with term "X"
        /// returns P01 only if its code or name contains "X".
        /// </summary>
        ChooseFromListResponse GetDataProject(ChooseFromListRequest request)
        {
            ChooseFromListProjectParameter parameters = request.ProjectParameters;
            SqlBuilder sqlBuilder = _sqlHelper.InitializeSqlBuilder();
            sqlBuilder.AppendFormat("SELECT TOP 100");
            sqlBuilder.AppendFormat("T0.PrjCode,");
            sqlBuilder.AppendFormat("T0.PrjName");

            sqlBuilder.AppendFormat($"FROM {QuoteIdentifier(request.DatabaseToWorkWith)}.dbo.OPRJ T0");

            sqlBuilder.AppendFormat("WHERE 1=1");
            sqlBuilder.AppendFormat("AND T0.Active = 'Y'");
            if (!string.IsNullOrWhiteSpace(parameters.Code))
            {
                sqlBuilder.AppendFormat("AND T0.PrjCode = @PrjCode");
            }

            if (!string.IsNullOrWhiteSpace(parameters.Name))
            {
                sqlBuilder.AppendFormat("AND T0.PrjName = @PrjName");
            }

            if (!string.IsNullOrWhiteSpace(request.SearchTerm))
            {
                sqlBuilder.AppendFormat("AND (");
                sqlBuilder.AppendFormat("UPPER(T0.PrjCode) LIKE UPPER('%'+@SearchTerm+'%') OR");
                sqlBuilder.AppendFormat("UPPER(T0.PrjName) LIKE UPPER('%'+@SearchTerm+'%')");
                sqlBuilder.AppendFormat(")");
            }

            // Each parameter is added under the same check that placed its reference in the SQL,
            // and the three pairs must stay in step. A Code or Name that is empty or whitespace
            // therefore means no filter, not a match on a blank value.
            IDataLayerCommand command = new DataLayerCommand(sqlBuilder.ToString());
            if (!string.IsNullOrWhiteSpace(parameters.Code))
            {
                command.AddParameter("@PrjCode", parameters.Code);
            }

            if (!string.IsNullOrWhiteSpace(parameters.Name))
            {
                command.AddParameter("@PrjName", parameters.Name);
            }

            if (!string.IsNullOrWhiteSpace(request.SearchTerm))
            {
                command.AddParameter("@SearchTerm", request.SearchTerm);
            }

            List<ChooseFromListProject> entries = new List<ChooseFromListProject>();
            using (IDataLayerReader reader = _instance.GetRecords(command))
            {
                foreach (IDataLayerReaderRow row in reader.Rows)
                {
                    string code = row.GetValueAsString("PrjCode");
                    string name = row.GetValueAsString("PrjName");

                    var entry = new ChooseFromListProject(code, name);

                    entries.Add(entry);
                }
            }

            return new ChooseFromListResponse(request.DatabaseToWorkWith, entries);
        }

        /// <summary>
        /// Returns up to 100 business partners of the requested kinds, with no ORDER BY. Each row
        /// carries the contact-person code found by matching the partner's CntctPrsn against a
        /// contact Name in OCPR.
        /// </summary>
        ChooseFromListResponse GetDataBusinessPartner(ChooseFromListRequest request)
        {
            ChooseFromListBusinessPartnerParameter parameter = request.BusinessPartnerParameters;
            // With all three kinds switched off nothing could match, so an empty response is
            // returned without querying the database.
            if (!parameter.IncludeCustomers && !parameter.Lead && !parameter.IncludeSuppliers)
            {
                return new ChooseFromListResponse(request.DatabaseToWorkWith, new List<ChooseFromListBusinessPartner>());
            }

            SqlBuilder sqlBuilder = _sqlHelper.InitializeSqlBuilder();
            sqlBuilder.AppendFormat("SELECT TOP 100");
            sqlBuilder.AppendFormat("T0.CardCode,");
            sqlBuilder.AppendFormat("T0.CardName,");
            sqlBuilder.AppendFormat("T0.CardType,");
            sqlBuilder.AppendFormat("T0.Balance,");
            sqlBuilder.AppendFormat("T0.Currency,");
            sqlBuilder.AppendFormat("T1.CntctCode");

            sqlBuilder.AppendFormat($"FROM {QuoteIdentifier(request.DatabaseToWorkWith)}.dbo.OCRD T0");
            // The LEFT join keeps partners that have no matching contact person; for them the
            // CntctCode column is NULL.
            sqlBuilder.AppendFormat($"LEFT JOIN {QuoteIdentifier(request.DatabaseToWorkWith)}.dbo.OCPR T1 ON T0.CardCode = T1.CardCode AND T0.CntctPrsn = T1.Name");

            sqlBuilder.AppendFormat("WHERE 1=1");
            if (_instance.Provider.IsHanaConnection)
            {
                sqlBuilder.AppendFormat(FrozenAndValidConditionHana());
            }
            else
            {
                sqlBuilder.AppendFormat(FrozenAndValidCondition());
            }

            // The type filter is built only when at least one kind is off; with all three on, no
            // CardType condition is added. The early return above guarantees at least one kind is
            // on here. The "1=2" seed lets each enabled kind attach with OR. For example, Lead
            // alone gives "AND (1=2 OR T0.CardType = N'L')", and customers plus suppliers give
            // only C or S rows.
            if (!parameter.IncludeCustomers || !parameter.Lead || !parameter.IncludeSuppliers)
            {
                sqlBuilder.AppendFormat($"AND (1=2 ");
                if (parameter.Lead)
                {
                    sqlBuilder.AppendFormat("OR T0.CardType = N'L'");
                }

                if (parameter.IncludeCustomers)
                {
                    sqlBuilder.AppendFormat("OR T0.CardType = N'C'");
                }

                if (parameter.IncludeSuppliers)
                {
                    sqlBuilder.AppendFormat("OR T0.CardType = N'S'");
                }

                sqlBuilder.AppendFormat($")");
            }

            // Card code and card name both match the term as case-insensitive substrings.
            if (!string.IsNullOrWhiteSpace(request.SearchTerm))
            {
                sqlBuilder.AppendFormat("AND (");
                sqlBuilder.AppendFormat("UPPER(T0.CardCode) LIKE UPPER('%'+@SearchTerm+'%') OR");
                sqlBuilder.AppendFormat("UPPER(T0.CardName) LIKE UPPER('%'+@SearchTerm+'%')");
                sqlBuilder.AppendFormat(")");
            }

            IDataLayerCommand command = new DataLayerCommand(sqlBuilder.ToString());
            if (!string.IsNullOrWhiteSpace(request.SearchTerm))
            {
                command.AddParameter("@SearchTerm", request.SearchTerm);
            }

            List<ChooseFromListBusinessPartner> entries = new List<ChooseFromListBusinessPartner>();
            using (IDataLayerReader reader = _instance.GetRecords(command))
            {
                foreach (IDataLayerReaderRow row in reader.Rows)
                {
                    string cardCode = row.GetValueAsString("CardCode");
                    string cardName = row.GetValueAsString("CardName");
                    string cardType = row.GetValueAsString("CardType");
                    decimal balance = row.GetValueAsDecimal("Balance");
                    int contactPersonCode = row.GetValueAsInteger("CntctCode");
                    string currency = row.GetValueAsString("Currency");

                    var entry = new ChooseFromListBusinessPartner(cardCode, cardName, cardType, balance, contactPersonCode, currency);

                    entries.Add(entry);
                }
            }

            return new ChooseFromListResponse(request.DatabaseToWorkWith, entries);
        }

        /// <summary>
        /// Maps DocumentParameters.ObjectType to its table, so one query shape serves all fifteen
        /// document kinds listed. An unmapped type throws ArgumentOutOfRangeException before any
        /// SQL is built.
        /// </summary>
        ChooseFromListResponse GetDataDocument(ChooseFromListRequest request)
        {
            string tableName;
            switch (request.DocumentParameters.ObjectType)
            {
                case DocumentObjectType.SalesQuote:
                    tableName = "OQUT";
                    break;
                case DocumentObjectType.SalesOrder:
                    tableName = "ORDR";
                    break;
                case DocumentObjectType.SalesInvoice:
                    tableName = "OINV";
                    break;
                case DocumentObjectType.SalesBlanktQuote:
                    tableName = "OPQT";
                    break;
                case DocumentObjectType.PurchaseOrder:
                    tableName = "OPOR";
                    break;
                case DocumentObjectType.PurchaseInvoice:
                    tableName = "OPCH";
                    break;
                case DocumentObjectType.SalesDelivery:
                    tableName = "ODLN";
                    break;
                case DocumentObjectType.SalesCreditMemo:
                    tableName = "ORIN";
                    break;
                case DocumentObjectType.SalesReturn:
                    tableName = "ORDN";
                    break;
                case DocumentObjectType.SalesDownPayment:
                    tableName = "ODPI";
                    break;
                case DocumentObjectType.SalesPurchaseRequest:
                    tableName = "OPRQ";
                    break;
                case DocumentObjectType.PurchaseDelivery:
                    tableName = "OPDN";
                    break;
                case DocumentObjectType.PurchaseReturn:
                    tableName = "ORPD";
                    break;
                case DocumentObjectType.PurchaseCreditMemo:
                    tableName = "ORPC";
                    break;
                case DocumentObjectType.PurchaseDownPayment:
                    tableName = "ODPO";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Every mapped table is read through this one column list, so each table must have
            // DocEntry, DocNum, CardName, DocDate, DocDueDate and NumAtCard.
            SqlBuilder sqlBuilder = _sqlHelper.InitializeSqlBuilder();
            sqlBuilder.AppendFormat("SELECT TOP 100");
            sqlBuilder.AppendFormat("T0.DocEntry,");
            sqlBuilder.AppendFormat("T0.DocNum,");
            sqlBuilder.AppendFormat("T0.CardName,");
            sqlBuilder.AppendFormat("T0.DocDate,");
            sqlBuilder.AppendFormat("T0.DocDueDate,");
            sqlBuilder.AppendFormat("T0.NumAtCard");

            sqlBuilder.AppendFormat($"FROM {QuoteIdentifier(request.DatabaseToWorkWith)}.dbo.{tableName} T0");

            sqlBuilder.AppendFormat("WHERE 1=1");
            // OnlyOpen restricts the list to DocStatus 'O'; when it is false, documents of every
            // status are listed.
            if (request.DocumentParameters.OnlyOpen)
            {
                sqlBuilder.AppendFormat("AND T0.DocStatus = 'O'");
            }

            // In addition to exact DocNum and DocEntry matches and partner code or name
            // substrings, NumAtCard is also searched by substring.
            if (!string.IsNullOrWhiteSpace(request.SearchTerm))
            {
                sqlBuilder.AppendFormat("AND (");
                sqlBuilder.AppendFormat("CAST(T0.DocNum AS NVARCHAR(20)) = @SearchTerm OR");
                sqlBuilder.AppendFormat("CAST(T0.DocEntry AS NVARCHAR(20)) = @SearchTerm OR");
                sqlBuilder.AppendFormat("UPPER(T0.CardCode) LIKE UPPER('%'+@SearchTerm+'%') OR");
                sqlBuilder.AppendFormat("UPPER(T0.CardName) LIKE UPPER('%'+@SearchTerm+'%') OR");
                sqlBuilder.AppendFormat("UPPER(T0.NumAtCard) LIKE UPPER('%'+@SearchTerm+'%')");
                sqlBuilder.AppendFormat(")");
            }

            // Sorting by DocEntry descending makes TOP 100 keep the 100 highest DocEntry values
            // when more rows match.
            sqlBuilder.AppendFormat("ORDER BY T0.DocEntry DESC");

            IDataLayerCommand command = new DataLayerCommand(sqlBuilder.ToString());
            if (!string.IsNullOrWhiteSpace(request.SearchTerm))
            {
                command.AddParameter("@SearchTerm", request.SearchTerm);
            }

            List<ChooseFromListDocument> entries = new List<ChooseFromListDocument>();
            using (IDataLayerReader reader = _instance.GetRecords(command))
            {
                foreach (IDataLayerReaderRow row in reader.Rows)
                {
                    int docEntry = row.GetValueAsInteger("DocEntry");
                    int docNum = row.GetValueAsInteger("DocNum");
                    string cardName = row.GetValueAsString("CardName");
                    DateTime docDate = row.GetValueAsDateTime("DocDate");
                    DateTime docDueDate = row.GetValueAsDateTime("DocDueDate");
                    string numAtCard = row.GetValueAsString("NumAtCard");

                    var entry = new ChooseFromListDocument(docEntry, docNum, cardName, docDate, docDueDate, numAtCard);

                    entries.Add(entry);
                }
            }

            return new ChooseFromListResponse(request.DatabaseToWorkWith, entries);
        }

        /// <summary>
        /// Wraps a database name in square brackets and doubles any closing bracket inside it. For
        /// example, "Sales]Db" becomes "[Sales]]Db]", and a null name becomes "[]".
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        /// <summary>
        ///     builds a "part" of a por commands WHERE-clause, that excludes "frozen" and non-valid entries of OCRD an OITM
        /// </summary>
        /// <returns>SQL-Query for SQL-Server</returns>
        protected string FrozenAndValidCondition()
        {
            // The two groups are ANDed. A row whose frozenFor, or whose validFor, is not 'Y'
            // passes that group outright. When validFor is 'Y', the row passes if the current date
            // lies between validFrom and validTo, if both bounds are NULL, or if only one bound is
            // set and the current date is on its open side. For example, a NULL validFrom with a
            // validTo of tomorrow passes.
            return "AND (T0.frozenFor <> 'Y' OR (T0.frozenFor = 'Y' AND ((GETDATE() NOT BETWEEN T0.frozenFrom AND T0.frozenTo) OR (T0.frozenFrom IS NOT NULL AND T0.frozenTo IS NOT NULL) OR (T0.frozenFrom IS NULL AND T0.frozenTo < GETDATE()) OR (T0.frozenTo IS NULL AND T0.frozenFrom > GETDATE())))) AND (T0.validFor <> 'Y' OR (T0.validFor = 'Y' AND ((GETDATE() BETWEEN T0.validFrom AND T0.validTo) OR (T0.validFrom IS NULL AND T0.validTo IS NULL) OR (T0.validFrom IS NULL AND T0.validTo >= GETDATE()) OR (T0.validTo IS NULL AND T0.validFrom <= GETDATE())))) ";
        }

        protected string FrozenAndValidConditionHana()
        {
            // Tests only the two flag columns, with no date comparison: a row passes only when
            // frozenFor is not 'Y' and validFor is 'Y'.
            return "AND (T0.frozenFor <> 'Y' AND T0.validFor = 'Y') ";
        }
    }
}
