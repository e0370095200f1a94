/*
 * Serves sales-opportunity requests for one company database. Adding and updating first let
 * SubscriptionController resolve SAP connection details from the header packet and the request's
 * database, then hand the work to DiApiWorkerController. Reads run parameterized SQL through the
 * data layer chosen by the API key. GetExistingSalesOpportunity reads the header row with its
 * user-defined fields, then fills stages, interests, activities and competitors through four
 * private helpers, each issuing its own query keyed by the opportunity number.
 * GetMyOpenSalesOpportunities lists open opportunities for the caller's sales employee, with flags
 * for the caller's roles. Every database name this class splices into bracketed identifiers first
 * passes through EscapeDatabaseName.
 */
namespace B1Outlook.Server.Control
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;

    using Elderix.Utilities;

    using B1Outlook.Server.Model;
    using B1Connector.Interface.Model;
    using B1Connector.Shared.Control;
    using B1Outlook.Shared.IXVONIX;
    using B1Outlook.Shared.Model.Response.Objects;
    using B1Outlook.Shared.Model;
    using B1Outlook.Shared.Model.Shared;

    using SBO.DataAccess;
    using Connector.Web.Shared.Model;

    using B1Outlook.Shared.Model.Request.Objects;
    using B1Outlook.Shared.Model.Request;

    #endregion

    /// <summary>
    /// Sales opportunity controller
    /// </summary>
    public static class SalesOpportunityController
    {
        #region Methods

        /// <summary>
        /// Adds the new sales opportunity.
        /// </summary>
        /// <param name="headerPacket">The header packet.</param>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        internal static NewSalesOpportunityResponse AddNewSalesOpportunity(HeaderPacket headerPacket, HandleSalesOpportunityRequest request)
        {
            // Connection details come from the header packet combined with the database named in
            // the request. UpdateSalesOpportunity resolves the same pair, so both write paths
            // target the database the caller names.
            SapConnectionInformation sapConnectionInformation =
                SubscriptionController.GetConnectionInformationFromRequestAndDatabase(
                    headerPacket, 
                    request.DataBase);
            // The DI API worker performs the insert and returns the new opportunity's number as a
            // string, which is passed on unchanged.
            string salesOppurtunityNumber = DiApiWorkerController.Instance.AddNewSalesOpportunity(
                sapConnectionInformation, 
                request);
            // Besides the number, the response echoes the database, the submitted transport object
            // and the callback identification object, so the reply can be paired with the request
            // that produced it.
            return new NewSalesOpportunityResponse(
                request.DataBase, 
                salesOppurtunityNumber, 
                request.SalesOpportunityTransportObject,
                request.CallBackIdentificationObject);
        }


        /// <summary>
        /// Updates the sales opportunity.
        /// </summary>
        /// <param name="headerPacket">The header packet.</param>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        internal static UpdateSalesOpportunityResponse UpdateSalesOpportunity(HeaderPacket headerPacket, HandleSalesOpportunityRequest request)
        {
            SapConnectionInformation sapConnectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(headerPacket, request.DataBase);
            // This is the same flow as AddNewSalesOpportunity, except that the response carries no
            // transport object. It holds only the database, the number returned by the worker and
            // the callback identification.
            string salesOppurtunityNumber = DiApiWorkerController.Instance.UpdateSalesOpportunity(sapConnectionInformation, request);
            return new UpdateSalesOpportunityResponse(request.DataBase, salesOppurtunityNumber, request.CallBackIdentificationObject);
        }

        /// <summary>
        /// Gets my open opportunities.
        /// </summary>
        /// <param name="apikey">The apikey.</param>
        /// <param name="database">The database.</param>
        /// <param name="userIdentificationObject">The user identification object.</param>
        /// <returns></returns>
        internal static List<MyOpenObject> GetMyOpenSalesOpportunities(string apikey, string database, UserIdentificationObject userIdentificationObject)
        {
            // Rows are appended here one by one; if no opportunity matches, an empty list is
            // returned rather than null.
            List<MyOpenObject> myOpenObjects = new List<MyOpenObject>();

            // The factory type decides only whether an isolation-level statement is placed in
            // front of the query. The SELECT text that follows is the same for every database
            // kind.
            FactoryType factoryType = DatabaseFactoryController.GetFactoryType(apikey);

            SqlBuilder sql = new SqlBuilder();
            if (factoryType == FactoryType.Hana)
            {
                sql.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            }
            sql.AppendFormat("SELECT T0.CardCode AS CardCode,");
            sql.AppendFormat("T0.CardName AS CardName,");
            // The literal 97 is read back below and cast to ObjectType, so every row in the result
            // carries the same object type. The activity query filters parentType on the same
            // literal.
            sql.AppendFormat("97 AS ObjType,");
            sql.AppendFormat("T0.OpprId AS PrimaryKey, ");
            sql.AppendFormat("T0.OpprId AS Number,");
            sql.AppendFormat("T0.OpenDate AS Date, ");
            sql.AppendFormat("T0.PredDate AS DueDate,");
            sql.AppendFormat("T0.MaxSumLoc AS Amount,");
            // No currency is selected, so this column is SQL NULL in every row. Currency in each
            // result is whatever GetValueAsString yields for a null.
            sql.AppendFormat("null AS Currency,");
            sql.AppendFormat("T0.Name AS Description,");
            sql.AppendFormat("T0.SlpCode AS SalesPersonID, ");
            // A missing owner becomes -1, so it matches the caller's employee id only when that id
            // is also -1.
            sql.AppendFormat("ISNULL(T0.Owner,-1) AS OwnerId,");
            sql.AppendFormat("T0.UserSign AS UserId,");
            sql.AppendFormat("T1.SlpName AS Responsible,");
            // The status text joins the description of the opportunity's last stage with its
            // closing percentage cast to a whole number. For example, a stage described as
            // Proposal with CloPrcnt 40 gives "Proposal (40%)".
            sql.AppendFormat("(SELECT TS0.Descript FROM [{0}].dbo.OOST TS0 WHERE TS0.Num = T0.StepLast)+' ('+CAST(CAST(CloPrcnt AS INTEGER) AS NVARCHAR(30))+'%)' AS Status", EscapeDatabaseName(database));
            // Only open opportunities ('O') whose sales employee equals @SalesPersonId are
            // returned. OOPR, OSLP and the OOST subquery all use the same escaped database name.
            sql.AppendFormat("FROM [{0}].dbo.OOPR T0 JOIN [{0}].dbo.OSLP T1 ON T0.SlpCode = T1.SlpCode WHERE T0.Status = 'O' AND T0.SlpCode = @SalesPersonId", EscapeDatabaseName(database));

            DataLayerInstance dataLayerInstance = DatabaseFactoryController.GetDataLayer(apikey);

            DataLayerCommand dataLayerCommand = new DataLayerCommand(sql.ToString());
            // The caller's three ids are kept in locals as well as bound, because the row loop
            // compares each one against a column to set the role flags.
            int salesPersonId = userIdentificationObject.SalesPersonId;
            dataLayerCommand.AddParameter("@SalesPersonId", salesPersonId);
            int employeeId = userIdentificationObject.EmployeeId;
            dataLayerCommand.AddParameter("@OwnerId", employeeId);
            int userId = userIdentificationObject.UserId;
            dataLayerCommand.AddParameter("@UserId", userId);

            // The reader is disposed when the loop ends or throws. Each row becomes one
            // MyOpenObject, in the order the reader yields them.
            using (IDataLayerReader dataLayerReader = dataLayerInstance.GetRecords(dataLayerCommand))
            {
                foreach (IDataLayerReaderRow dataLayerReaderRow in dataLayerReader.Rows)
                {
                    // ObjType is always the literal 97 from the query, so this cast gives the same
                    // ObjectType for every row.
                    ObjectType objectType = (ObjectType)dataLayerReaderRow.GetValueAsInteger("ObjType");
                    int primaryKey = dataLayerReaderRow.GetValueAsInteger("PrimaryKey");
                    int number = dataLayerReaderRow.GetValueAsInteger("Number");
                    DateTime documentDate = dataLayerReaderRow.GetValueAsDateTime("Date");
                    DateTime dueDate = dataLayerReaderRow.GetValueAsDateTime("DueDate");
                    double amount = dataLayerReaderRow.GetValueAsDouble("Amount");
                    string currencyString = dataLayerReaderRow.GetValueAsString("Currency");
                    string description = dataLayerReaderRow.GetValueAsString("Description");
                    string name = dataLayerReaderRow.GetValueAsString("Responsible");
                    string status = dataLayerReaderRow.GetValueAsString("Status");
                    string cardCode = dataLayerReaderRow.GetValueAsString("CardCode");
                    string cardName = dataLayerReaderRow.GetValueAsString("CardName");
                    bool isSalesPerson = false;
                    // The WHERE clause already requires SlpCode to equal this id, so this flag is
                    // true for every returned row. Only isOwner and isCreator can vary.
                    if (dataLayerReaderRow.GetValueAsInteger("SalesPersonID") == salesPersonId)
                    {
                        isSalesPerson = true;
                    }
                    bool isOwner = false;
                    if (dataLayerReaderRow.GetValueAsInteger("OwnerId") == employeeId)
                    {
                        isOwner = true;
                    }
                    bool isCreator = false;
                    // UserSign holds the user recorded on the opportunity; comparing it with the
                    // caller's UserId sets the creator flag.
                    int opportunityUserId = dataLayerReaderRow.GetValueAsInteger("UserId");
                    if (userId == opportunityUserId)
                    {
                        isCreator = true;
                    }
                    myOpenObjects.Add(new MyOpenObject(objectType, primaryKey, number, documentDate, dueDate, amount, currencyString, description, name, status, cardCode, cardName, isSalesPerson, isOwner, isCreator));
                }
            }
            return myOpenObjects;
        }

        /// <summary>
        /// Gets the sales opportunity details.
        /// </summary>
        /// <param name="apikey">The apikey.</param>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        internal static ExistingSalesOpportunityResponse GetExistingSalesOpportunity(string apikey, ExistingSalesOpportunityRequest request)
        {
            // This object is filled across the header read and the four detail queries, and it is
            // only returned when the header row exists.
            SalesOpportunityTransportObject salesOpportunityTransportObject = new SalesOpportunityTransportObject();
            DataLayerInstance dataLayerInstance = DatabaseFactoryController.GetDataLayer(apikey);

            SqlBuilder sqlBuilder = new SqlBuilder();
            string dataBase = request.Database;
            // The dictionary starts empty, so its entries can only come from the UdfController
            // call below. The read loop later uses each entry as the template for one field value.
            Dictionary<string, UdfValue> udfValuesDict = new Dictionary<string, UdfValue>();

            // The returned fragment is spliced between the CardCode and CardName columns. For the
            // SELECT to stay valid it must be empty or a column list ending in a comma. The T0
            // alias ties its columns to OOPR.
            string udfSql = UdfController.GetUdfSqlForDbAndTable(dataLayerInstance, dataBase, "OOPR", udfValuesDict, false, "T0");

            sqlBuilder.AppendFormat("SELECT ");
            sqlBuilder.AppendFormat("T0.CardCode                       AS CardCode,");
            sqlBuilder.AppendFormat(udfSql);
            sqlBuilder.AppendFormat("T0.CardName                       AS CardName,");
            sqlBuilder.AppendFormat("T0.CprCode                        AS ContactPerson,");
            sqlBuilder.AppendFormat("T0.SlpCode                        AS SalesPerson,");
            sqlBuilder.AppendFormat("T0.Owner                          AS OwnerId,");
            sqlBuilder.AppendFormat("T0.Name                           AS OpportunityName,");
            sqlBuilder.AppendFormat("T0.OpprId                         AS OpportunityId,");
            sqlBuilder.AppendFormat("T0.Status                         AS Status,");
            sqlBuilder.AppendFormat("T0.OpenDate                       AS StartDate,");
            sqlBuilder.AppendFormat("T0.Memo                           AS Remarks,");
            sqlBuilder.AppendFormat("T0.PredDate                       AS PredictedClosingDate,");
            sqlBuilder.AppendFormat("T0.Industry                       AS Industry,");
            sqlBuilder.AppendFormat("T0.Source                         AS InformationSource");
            sqlBuilder.AppendFormat("FROM [{0}].dbo.OOPR T0", EscapeDatabaseName(request.Database));
            sqlBuilder.AppendFormat("WHERE T0.OpprId = @OpprId");

            DataLayerCommand dataLayerCommand = new DataLayerCommand(sqlBuilder.ToString());
            // The opportunity number is bound as a parameter, not spliced, so the only value
            // placed into the SQL text is the escaped database name.
            dataLayerCommand.AddParameter("@OpprId", request.Info.SalesOpportunityNumber);

            using (IDataLayerRecord dataLayerReader = dataLayerInstance.GetRecord(dataLayerCommand))
            {
                // An unknown opportunity number yields null instead of a response, and none of the
                // detail queries run.
                if (dataLayerReader.HasRow == false)
                {
                    return null;
                }
                

                string cardCode = dataLayerReader.GetValueAsString("CardCode");
                string cardName = dataLayerReader.GetValueAsString("CardName");
                int contactPerson = dataLayerReader.GetValueAsInteger("ContactPerson");
                int salesPerson = dataLayerReader.GetValueAsInteger("SalesPerson");
                int owner = dataLayerReader.GetValueAsInteger("OwnerId");
                string opportunityNameName = dataLayerReader.GetValueAsString("OpportunityName");
                int opportunityNumber = dataLayerReader.GetValueAsInteger("OpportunityId");
                string statusString = dataLayerReader.GetValueAsString("Status");
                // Open is the default. "L" and "W", in either letter case, map to Lost and Won;
                // every other code, including 'O', leaves Open.
                StatusType statusType = StatusType.Open;
                switch (statusString.ToUpperInvariant())
                {
                    case "L":
                        statusType = StatusType.Lost;
                        break;
                    case "W":
                        statusType = StatusType.Won;
                        break;
                }
                DateTime openDate = dataLayerReader.GetValueAsDateTime("StartDate");
                string remarks = dataLayerReader.GetValueAsString("Remarks");
                DateTime predictedClosingDate = dataLayerReader.GetValueAsDateTime("PredictedClosingDate");
                int industryNumber = dataLayerReader.GetValueAsInteger("Industry");
                int infoSourceNumber = dataLayerReader.GetValueAsInteger("InformationSource");

                List<UdfValue> udfValueCollection = new List<UdfValue>();

                // Each UDF template is cloned, so the dictionary's entries stay untouched while
                // the copy receives this row's value.
                foreach (KeyValuePair<string, UdfValue> keyValuePair in udfValuesDict)
                {
                    UdfValue newUdfValue = keyValuePair.Value.Clone();

                    // Columns are looked up as U_ plus the alias. For example, alias Region reads
                    // its value from U_Region and its display text from U_Region_RELATEDVALUE.
                    string udfKey = "U_" + keyValuePair.Value.Alias;

                    // The read method follows the field type. A type with no case here throws
                    // ArgumentOutOfRangeException, which aborts the whole request before any
                    // detail query runs.
                    switch (keyValuePair.Value.Type)
                    {
                        case UdfType.Alphanumeric:
                        case UdfType.LinkedSystemObject:
                            newUdfValue.ValueAsString = dataLayerReader.GetValueAsString(udfKey);
                            break;

                        case UdfType.Integeral:
                            newUdfValue.ValueAsInteger = dataLayerReader.GetValueAsInteger(udfKey);
                            break;
                        case UdfType.Floating:
                            newUdfValue.ValueAsDouble = dataLayerReader.GetValueAsDouble(udfKey);
                            break;
                        case UdfType.DateTime:
                            newUdfValue.ValueAsDateTime = dataLayerReader.GetValueAsDateTime(udfKey);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    // The display value is read for every field type, not only linked objects,
                    // under the value's column name with _RELATEDVALUE appended.
                    newUdfValue.RelatedTableDisplayValue = dataLayerReader.GetValueAsString(udfKey + "_RELATEDVALUE");

                    udfValueCollection.Add(newUdfValue);
                }

                salesOpportunityTransportObject.DataBase = request.Database;
                salesOpportunityTransportObject.CardCode = cardCode;
                salesOpportunityTransportObject.CardName = cardName;
                salesOpportunityTransportObject.ContactCode = contactPerson;
                salesOpportunityTransportObject.SalesPerson = salesPerson;
                salesOpportunityTransportObject.Owner = owner;
                salesOpportunityTransportObject.OpportunityName = opportunityNameName;
                // The header's OpprId becomes the transport object's PrimaryKey.
                salesOpportunityTransportObject.PrimaryKey = opportunityNumber;
                salesOpportunityTransportObject.Status = statusType;
                salesOpportunityTransportObject.StartDate = openDate;
                salesOpportunityTransportObject.Remarks = remarks;
                salesOpportunityTransportObject.PredictedClosingDate = predictedClosingDate;
                salesOpportunityTransportObject.Industry = industryNumber;
                salesOpportunityTransportObject.InformationSource = infoSourceNumber;
                salesOpportunityTransportObject.UdfValues = udfValueCollection;
            }

            // The detail queries run after the header record is disposed. Each opens its own data
            // layer for the same API key and filters by the number in request.Info, not by the
            // OpportunityId read from the row.
            salesOpportunityTransportObject.Stages = GetSalesOpportunityStages(apikey, request.Info, request.Database);

            salesOpportunityTransportObject.B1InterestRanges = GetSalesOpportunityInterests(apikey, request.Info, request.Database);
            // If several interests are flagged primary, the last one in reader order wins. If none
            // is flagged, PrimaryInterest keeps the value the new transport object started with.
            foreach (var b1InterestRangesEntry in salesOpportunityTransportObject.B1InterestRanges)
            {
                if (b1InterestRangesEntry.IsPrimaryInterest)
                {
                    salesOpportunityTransportObject.PrimaryInterest = b1InterestRangesEntry.InterestId;
                }
            }

            salesOpportunityTransportObject.Activities = GetSalesOpportunityActivities(apikey, request.Info, request.Database);


            salesOpportunityTransportObject.SalesOpportunityCompetitorEntries = GetSalesOpportunityCompetitors(apikey, request.Info, request.Database);


            return new ExistingSalesOpportunityResponse(request.Database, salesOpportunityTransportObject, request.CallBackIdentificationObject);
        }

        /// <summary>
        /// Reads the competitor lines of one opportunity from OPR3 and returns one entry per line;
        /// an opportunity without competitors gives an empty list.
        /// </summary>
        private static List<SalesOpportunityCompetitorEntry> GetSalesOpportunityCompetitors(string apikey, SalesOpportunityRequestInfo info, string database)
        {
            List<SalesOpportunityCompetitorEntry> salesOpportunityCompetitors = new List<SalesOpportunityCompetitorEntry>();
            DataLayerInstance dataLayerInstance = DatabaseFactoryController.GetDataLayer(apikey);

            SqlBuilder sqlBuilder = new SqlBuilder();

            sqlBuilder.AppendFormat("SELECT");
            sqlBuilder.AppendFormat("T0.Line                       AS LineId,");
            sqlBuilder.AppendFormat("T0.CompetId                   AS CompetitorId,");
            sqlBuilder.AppendFormat("T0.Memo                       AS Remarks,");
            sqlBuilder.AppendFormat("T0.Won                        AS Won,");
            sqlBuilder.AppendFormat("T0.ThreatLevl                 AS ThreatLevel ");
            sqlBuilder.AppendFormat("FROM [{0}].dbo.OPR3 T0", EscapeDatabaseName(database));
            sqlBuilder.AppendFormat("WHERE T0.OpportId = @OpportId");

            DataLayerCommand dataLayerCommand = new DataLayerCommand(sqlBuilder.ToString());
            dataLayerCommand.AddParameter("@OpportId", info.SalesOpportunityNumber);

            using (IDataLayerReader dataLayerReader = dataLayerInstance.GetRecords(dataLayerCommand))
            {
                foreach (IDataLayerReaderRow dataLayerReaderRow in dataLayerReader.Rows)
                {
                    int lineId = dataLayerReaderRow.GetValueAsInteger("LineId");
                    int competitorId = dataLayerReaderRow.GetValueAsInteger("CompetitorId");
                    string remarks = dataLayerReaderRow.GetValueAsString("Remarks");
                    bool won = dataLayerReaderRow.GetValueAsBoolean("Won");
                    // The stored threat level is cast straight to the enum with no range check, so
                    // a value without a matching member becomes an unnamed enum value instead of
                    // failing.
                    var threatLevel = (ThreatLevel)dataLayerReaderRow.GetValueAsInteger("ThreatLevel");
                    // Each entry is tagged with the requested opportunity number rather than a
                    // value read from the row.
                    salesOpportunityCompetitors.Add(new SalesOpportunityCompetitorEntry(info.SalesOpportunityNumber, lineId, competitorId, remarks, won, threatLevel));
                }
            }

            return salesOpportunityCompetitors;
        }

        /// <summary>
        /// Reads the activities attached to one opportunity from OCLG. It resolves each activity's
        /// attendee to an employee or a B1 user with a display name, translates the recurrence and
        /// action codes, and returns one B1Activity per row.
        /// </summary>
        private static List<B1Activity> GetSalesOpportunityActivities(string apikey, SalesOpportunityRequestInfo info, string database)
        {
            List<B1Activity> b1Activities = new List<B1Activity>();
            DataLayerInstance dataLayerInstance = DatabaseFactoryController.GetDataLayer(apikey);

            SqlBuilder sqlBuilder = new SqlBuilder();
            sqlBuilder.AppendFormat("SELECT ");
            sqlBuilder.AppendFormat("T0.ClgCode                    AS ActivityCode,");

            sqlBuilder.AppendFormat("T0.Action                     AS Action,");

            sqlBuilder.AppendFormat("T0.Details                    AS Details,");

            sqlBuilder.AppendFormat("T0.CntctDate                  AS ActivityAddedDate,");

            sqlBuilder.AppendFormat("T0.Recontact                  AS ActivityStartDate,");

            sqlBuilder.AppendFormat("T0.BeginTime                  AS ActivityStartTime,");

            sqlBuilder.AppendFormat("T0.OprLine					AS LineNum,");

            // ISNULL turns a missing attendee id into -1 and a missing name into an empty string.
            // The LEFT JOINs keep activities whose attendee has no employee or user row.
            sqlBuilder.AppendFormat("ISNULL(T0.AttendEmpl,-1)      AS Employee,");

            sqlBuilder.AppendFormat("ISNULL(T0.AttendUser,-1)      AS B1User,");

            sqlBuilder.AppendFormat("ISNULL(t2.lastName,'')        AS EmployeeName,");

            sqlBuilder.AppendFormat("ISNULL(t3.U_NAME,'')          AS UserName,");

            sqlBuilder.AppendFormat("T0.RecurPat                   AS Recurring,");

            sqlBuilder.AppendFormat("T0.Notes                      AS Content");

            sqlBuilder.AppendFormat("FROM [{0}].dbo.OCLG T0", EscapeDatabaseName(database));
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OCRD T1 ON T1.CardCode = T0.CardCode", EscapeDatabaseName(database));
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OHEM T2 ON T0.AttendEmpl = T2.empID", EscapeDatabaseName(database));
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OUSR T3 ON T0.AttendUser = T3.USERID", EscapeDatabaseName(database));
            // Only activities whose parent is this opportunity with parent type 97 are read; this
            // is the same literal the open-list query reports as its object type.
            sqlBuilder.AppendFormat("WHERE T0.parentId = @ParentId AND T0.parentType = 97");

            DataLayerCommand dataLayerCommand = new DataLayerCommand(sqlBuilder.ToString());
            dataLayerCommand.AddParameter("@ParentId", info.SalesOpportunityNumber);

            using (IDataLayerReader dataLayerReader = dataLayerInstance.GetRecords(dataLayerCommand))
            {
                foreach (IDataLayerReaderRow dataLayerReaderRow in dataLayerReader.Rows)
                {
                    B1Activity newB1Activity = new B1Activity();

                    string activityCode = dataLayerReaderRow.GetValueAsString("ActivityCode");
                    string action = dataLayerReaderRow.GetValueAsString("Action");
                    string details = dataLayerReaderRow.GetValueAsString("Details");
                    DateTime activityAddedDate = dataLayerReaderRow.GetValueAsDateTime("ActivityAddedDate");
                    DateTime activityStartDate = dataLayerReaderRow.GetValueAsDateTime("ActivityStartDate");
                    // BeginTime is read as text and handed to B1Time, which turns it into a
                    // DateTime. Calling ToString with the invariant culture on a string returns
                    // that same string.
                    DateTime activityStartTimeDate = new B1Time(
                                                            dataLayerReaderRow.GetValueAsString("ActivityStartTime")
                                                                              .ToString(CultureInfo.InvariantCulture))
                        .GetAsDateTime();

                    SelectedActivityUserTypeAndId selectedActivityUserTypeAndId = new SelectedActivityUserTypeAndId();
                    int employeeId = dataLayerReaderRow.GetValueAsInteger("Employee");
                    int b1UserId = dataLayerReaderRow.GetValueAsInteger("B1User");
                    string employeeName = dataLayerReaderRow.GetValueAsString("EmployeeName");
                    string b1UserName = dataLayerReaderRow.GetValueAsString("UserName");
                    string actualName = String.Empty;
                    int lineNumber = dataLayerReaderRow.GetValueAsInteger("LineNum");
                    // An employee attendee takes precedence over a B1 user. If both ids are -1,
                    // the selection keeps its constructed defaults and the name stays empty.
                    if (employeeId != -1)
                    {
                        selectedActivityUserTypeAndId.Id = employeeId;
                        selectedActivityUserTypeAndId.UserType = UserType.Employee;
                        actualName = employeeName;
                    }
                    else if (b1UserId != -1)
                    {
                        selectedActivityUserTypeAndId.Id = b1UserId;
                        selectedActivityUserTypeAndId.UserType = UserType.B1User;
                        actualName = b1UserName;
                    }
                    string recurring = dataLayerReaderRow.GetValueAsString("Recurring");
                    // Codes are matched without regard to letter case. Any code other than N, D,
                    // W, M or A leaves NoRecurrencePattern.
                    RecurrencePattern recurrencePattern = RecurrencePattern.NoRecurrencePattern;
                    switch (recurring.ToUpperInvariant())
                    {
                        case "N":
                            recurrencePattern = RecurrencePattern.NoRecurrencePattern;
                            break;
                        case "D":
                            recurrencePattern = RecurrencePattern.Daily;
                            break;
                        case "W":
                            recurrencePattern = RecurrencePattern.Weekly;
                            break;
                        case "M":
                            recurrencePattern = RecurrencePattern.Monthly;
                            break;
                        case "A":
                            recurrencePattern = RecurrencePattern.Annually;
                            break;
                    }

                    string content = dataLayerReaderRow.GetValueAsString("Content");

                    // ActivityCode is read as text and then converted. Convert.ToInt32 throws
                    // FormatException on non-numeric text and returns 0 for a null string.
                    newB1Activity.ActivityCode = Convert.ToInt32(activityCode);
                    newB1Activity.Action = action;
                    // The raw action code is kept in Action, while GetAction receives a translated
                    // label. A code with no case here leaves the label as an empty string.
                    string actionString = string.Empty;
                    switch (action.ToUpperInvariant())
                    {
                        case "C":
                            actionString = TranslationShared.PhoneCall;
                            break;
                        case "M":
                            actionString = TranslationShared.Meeting;
                            break;
                        case "T":
                            actionString = TranslationShared.Task;
                            break;
                        case "E":
                            actionString = TranslationShared.Note;
                            break;
                        case "P":
                            actionString = TranslationShared.Campaign;
                            break;
                        case "N":
                            actionString = TranslationShared.Other;
                            break;
                    }

                    newB1Activity.GetAction = actionString;
                    newB1Activity.Details = details;
                    newB1Activity.ActivityAddedDate = activityAddedDate;
                    newB1Activity.ActivityStartDate = activityStartDate;
                    newB1Activity.ActivityStartTime = activityStartTimeDate;
                    newB1Activity.SelectedActivityUserTypeAndId = selectedActivityUserTypeAndId;
                    newB1Activity.RecurrencePattern = recurrencePattern;
                    newB1Activity.Content = content;
                    newB1Activity.Name = actualName;
                    // Every activity read here gets PreExisting 1 and keeps its OprLine value as
                    // LineNumber.
                    newB1Activity.PreExisting = 1;
                    newB1Activity.LineNumber = lineNumber;

                    b1Activities.Add(newB1Activity);
                }
            }

            return b1Activities;
        }

        /// <summary>
        /// Reads the interest lines of one opportunity from OPR4 with their descriptions. Each line
        /// yields one entry carrying its primary flag, which GetExistingSalesOpportunity uses to
        /// pick PrimaryInterest.
        /// </summary>
        private static List<SalesOpportunityInterestRangeEntry> GetSalesOpportunityInterests(string apikey, SalesOpportunityRequestInfo info, string database)
        {
            List<SalesOpportunityInterestRangeEntry> b1InterestRanges = new List<SalesOpportunityInterestRangeEntry>();
            DataLayerInstance dataLayerInstance = DatabaseFactoryController.GetDataLayer(apikey);

            SqlBuilder sqlBuilder = new SqlBuilder();

            sqlBuilder.AppendFormat("SELECT ");
            sqlBuilder.AppendFormat("T0.Line						AS LineId,");
            sqlBuilder.AppendFormat("T0.IntId                      AS InterestId,");
            sqlBuilder.AppendFormat("T1.Descript					AS InterestName,");
            sqlBuilder.AppendFormat("T0.Prmry                      AS IsPrimaryInterest");
            sqlBuilder.AppendFormat("FROM [{0}].dbo.OPR4 T0", EscapeDatabaseName(database));
            // The LEFT JOIN keeps an interest line even when no OOIN row has a matching number;
            // InterestName is then read from a null column.
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OOIN T1 ON T1.Num = T0.IntId", EscapeDatabaseName(database));
            sqlBuilder.AppendFormat("WHERE T0.OprId = @OprId");

            DataLayerCommand dataLayerCommand = new DataLayerCommand(sqlBuilder.ToString());
            dataLayerCommand.AddParameter("@OprId", info.SalesOpportunityNumber);

            using (IDataLayerReader dataLayerReader = dataLayerInstance.GetRecords(dataLayerCommand))
            {
                foreach (IDataLayerReaderRow dataLayerReaderRow in dataLayerReader.Rows)
                {
                    int lineId = dataLayerReaderRow.GetValueAsInteger("LineId");
                    int interestId = dataLayerReaderRow.GetValueAsInteger("InterestId");
                    string interestName = dataLayerReaderRow.GetValueAsString("InterestName");
                    bool isPrimaryInterest = dataLayerReaderRow.GetValueAsBoolean("IsPrimaryInterest");
                    b1InterestRanges.Add(new SalesOpportunityInterestRangeEntry(interestId, interestName, lineId, isPrimaryInterest));
                }
            }

            return b1InterestRanges;

        }

        /// <summary>
        /// Reads the stage lines of one opportunity from OPR1, including amounts, percentages and
        /// any linked document, and copies each row into a SalesOpportunityLine.
        /// </summary>
        private static List<SalesOpportunityLine> GetSalesOpportunityStages(string apikey, SalesOpportunityRequestInfo info, string database)
        {
            List<SalesOpportunityLine> salesOpportunityStages = new List<SalesOpportunityLine>();
            DataLayerInstance dataLayerInstance = DatabaseFactoryController.GetDataLayer(apikey);

            SqlBuilder sqlBuilder = new SqlBuilder();

            sqlBuilder.AppendFormat("SELECT ");
            sqlBuilder.AppendFormat("T0.CloseDate                  AS ClosingDate,");
            sqlBuilder.AppendFormat("T0.OpenDate                   AS StartDate,");
            sqlBuilder.AppendFormat("T0.Owner                      AS OwnerId,");
            sqlBuilder.AppendFormat("T0.ObjType                    AS DocumentType,");
            sqlBuilder.AppendFormat("T0.DocId                      AS DocumentId,");
            sqlBuilder.AppendFormat("T0.DocNumber                  AS DocumentNumber,");
            sqlBuilder.AppendFormat("T0.Line                       AS LineNumber,");
            sqlBuilder.AppendFormat("T0.MaxSumLoc                  AS TotalLocal,");
            sqlBuilder.AppendFormat("T0.MaxSumSys                  AS TotalSystem,");
            sqlBuilder.AppendFormat("T0.ClosePrcnt                 AS Percentage,");
            sqlBuilder.AppendFormat("T0.WtSumLoc                   AS WeightedSumLocal,");
            sqlBuilder.AppendFormat("T0.WtSumSys                   AS WeightedSumSystem,");
            sqlBuilder.AppendFormat("T0.Memo                       AS Remarks,");
            sqlBuilder.AppendFormat("T0.SlpCode                    AS SalesPersonId,");
            sqlBuilder.AppendFormat("T0.Step_Id                    AS StageId");
            sqlBuilder.AppendFormat("FROM [{0}].dbo.OPR1 T0", EscapeDatabaseName(database));
            sqlBuilder.AppendFormat("WHERE T0.OpprId = @OpprId");

            DataLayerCommand dataLayerCommand = new DataLayerCommand(sqlBuilder.ToString());
            dataLayerCommand.AddParameter("@OpprId", info.SalesOpportunityNumber);

            using (IDataLayerReader dataLayerReader = dataLayerInstance.GetRecords(dataLayerCommand))
            {
                foreach (IDataLayerReaderRow dataLayerReaderRow in dataLayerReader.Rows)
                {
                    SalesOpportunityLine salesOpportunityStage = new SalesOpportunityLine();

                    DateTime closingDate = dataLayerReaderRow.GetValueAsDateTime("ClosingDate");
                    DateTime startDate = dataLayerReaderRow.GetValueAsDateTime("StartDate");
                    int ownerId = dataLayerReaderRow.GetValueAsInteger("OwnerId");
                    // The stored object type integer is cast to ObjectType without a range check,
                    // in the same way as the open-list query.
                    ObjectType documentType = (ObjectType)dataLayerReaderRow.GetValueAsInteger("DocumentType");
                    int documentId = dataLayerReaderRow.GetValueAsInteger("DocumentId");
                    int documentNumber = dataLayerReaderRow.GetValueAsInteger("DocumentNumber");
                    int lineNumber = dataLayerReaderRow.GetValueAsInteger("LineNumber");
                    double totalLocal = dataLayerReaderRow.GetValueAsDouble("TotalLocal");
                    double totalSystem = dataLayerReaderRow.GetValueAsDouble("TotalSystem");
                    double percentage = dataLayerReaderRow.GetValueAsDouble("Percentage");
                    double weightedSumLocal = dataLayerReaderRow.GetValueAsDouble("WeightedSumLocal");
                    double weightedSumSystem = dataLayerReaderRow.GetValueAsDouble("WeightedSumSystem");
                    string remarks = dataLayerReaderRow.GetValueAsString("Remarks");
                    int salesPersonId = dataLayerReaderRow.GetValueAsInteger("SalesPersonId");
                    int stageId = dataLayerReaderRow.GetValueAsInteger("StageId");

                    salesOpportunityStage.ClosingDate = closingDate;
                    salesOpportunityStage.StartDate = startDate;
                    salesOpportunityStage.OwnerId = ownerId;
                    salesOpportunityStage.DocumentType = documentType;
                    salesOpportunityStage.DocumentId = documentId;
                    salesOpportunityStage.DocumentNumber = documentNumber;
                    salesOpportunityStage.LineNumber = lineNumber;
                    salesOpportunityStage.TotalPredictedSalesLocal = totalLocal;
                    salesOpportunityStage.TotalPredictedSalesSystem = totalSystem;
                    salesOpportunityStage.Percentage = percentage;
                    salesOpportunityStage.WeightedAmountLocal = weightedSumLocal;
                    salesOpportunityStage.WeightedAmountSystem = weightedSumSystem;
                    salesOpportunityStage.Remarks = remarks;
                    salesOpportunityStage.SalesPersonId = salesPersonId;
                    salesOpportunityStage.StageId = stageId;
                    // Every stage read here gets PreExistingLine 1, matching how loaded activities
                    // are given PreExisting 1.
                    salesOpportunityStage.PreExistingLine = 1;

                    salesOpportunityStages.Add(salesOpportunityStage);

                }
            }

            return salesOpportunityStages;

        }

        /// <summary>
        /// Escapes a database name for use inside a bracketed identifier.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <returns></returns>
        private static string EscapeDatabaseName(string database)
        {
            // Doubling each closing bracket keeps the name inside the brackets that callers wrap
            // it in. For example, A]B becomes A]]B and is spliced as [A]]B]; null is returned as
            // null.
            return database == null ? null : database.Replace("]", "]]");
        }


        #endregion
    }
}
