/*
 * Answers an object search by running one SQL query per database, or only the first for documents,
 * for each search definition, turning the returned rows into ObjectSearchResult entries.
 * SearchForObject routes each definition by its SearchType to a document, activity or
 * business-partner finder and concatenates their results in definition order. Each finder reads
 * the data layer and factory type for the request's API key from DatabaseFactoryController, writes
 * SQL text with the bracket-escaped database name built in, and binds the search term as a
 * parameter rather than splicing it into the text.
 */
using Common.Mappers;
using Common.Model;
using Elderix.Utilities;
using Connector.Web.Shared.Model;
using SBO;
using SBO.DataAccess;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ServerComponent.Worker.Control
{
    public class ObjectSearchController
    {
        /// <summary>
        /// Search types other than the three handled cases fall through the switch and add nothing
        /// to the response; Searches is enumerated directly, so it must not be null.
        /// </summary>
        internal static ObjectSearchResponse SearchForObject(HeaderPacket request, SearchRequest searchRequest)
        {
            var toReturn = new ObjectSearchResponse();
            var results = new List<ObjectSearchResult>();
            var apiKey = request.ApiKey;
            // Without an API key no data layer can be resolved, so the response goes back without
            // its result list ever being assigned.
            if (apiKey == null)
            {
                return toReturn;
            }
            var searchDefinitionObjects = searchRequest.Searches;
            var dataBases = searchRequest.DataBases;
            foreach(var searchDefinitionObject in searchDefinitionObjects)
            {
                var searchType = searchDefinitionObject.SearchType;
                switch(searchType)
                {
                    case SearchType.ActivityB1ClientSearch:
                        var activityResults = FindActivities(apiKey, dataBases, searchDefinitionObject);
                        results.AddRange(activityResults);
                        break;
                    case SearchType.B1SearchForObject:
                        var objectResults = FindObjects(apiKey,dataBases, searchDefinitionObject);
                        results.AddRange(objectResults);
                        break;
                    case SearchType.BusinessPartnerB1ClientSearch:
                        var bpResults = FindBusinessPartners(apiKey, dataBases, searchDefinitionObject);
                        results.AddRange(bpResults);
                        break;
                }
            }
            toReturn.ObjectSearchResults = results;
            return toReturn;
        }

        /// <summary>
        /// Searches documents in dataBases[0] only, so the list must hold at least one entry, and
        /// the document table comes from the requested ObjectType.
        /// </summary>
        private static IEnumerable<ObjectSearchResult> FindObjects(string apiKey, IList<string> dataBases, SearchDefinitionObject searchDefinitionObject)
        {
            var toReturn = new List<ObjectSearchResult>();
            var searchTerm = searchDefinitionObject.SearchTerm;
            // The table name is placed into the FROM clause unbracketed and unescaped, so it is
            // taken as given by DocumentController.
            var table = DocumentController.GetTableFromObjectType(searchDefinitionObject.ObjectType);
            var database = dataBases[0];
            // Doubling each closing bracket keeps the name inside the [ ] delimiter written below,
            // e.g. A]B becomes [A]]B]; a null name passes through unchanged.
            var quotedDatabase = database == null ? database : database.Replace("]", "]]");
            var sb = new SqlBuilder();
            sb.AppendFormat("SELECT T0.CardCode, T0.CardName, T0.DocEntry AS PrimaryKey, T0.DocNum AS Number, T0.DocDate AS Date, T0.DocDueDate AS DueDate, T0.NumAtCard AS Description");
            sb.AppendFormat("FROM [{0}].dbo.{1} T0",quotedDatabase,table);
            // Code and name matching is a case-insensitive substring test because both sides are
            // upper-cased, while DocNum is compared as text, so a term of 12 also matches document
            // number 3120.
            sb.AppendFormat("WHERE UPPER(T0.CardCode) LIKE UPPER(N'%'+@SearchTerm+N'%') OR UPPER(T0.CardName) LIKE UPPER(N'%'+@SearchTerm+N'%') OR T0.DocNum LIKE N'%'+@SearchTerm+N'%'");
            var dl = DatabaseFactoryController.GetDataLayer(apiKey);
            var command = new DataLayerCommand(sb.ToString());
            command.AddParameter("@SearchTerm", searchTerm);
            // The using block disposes the record set once every row has been copied into result
            // objects.
            using(var dr = dl.GetRecords(command, default(QueryParsingOptions)))
            {
                foreach(var row in dr.Rows)
                {
                    var orDocEntry = row.GetValueAsInteger("PrimaryKey");
                    var orDocNum = row.GetValueAsInteger("Number");
                    var modelDate = row.GetValueAsDateTime("Date");
                    var modelDueDate = row.GetValueAsDateTime("DueDate");
                    var modelDescription = row.GetValueAsString("Description");
                    var modelCardCode = row.GetValueAsString("CardCode");
                    var modelCardName = row.GetValueAsString("CardName");
                    // Each hit is keyed by the row's CardCode and database, and B1Document carries
                    // the document-specific fields read above.
                    var result = new ObjectSearchResult(modelCardCode, database, modelCardName, searchDefinitionObject.ObjectType);
                    result.B1Document = new B1Document(searchDefinitionObject.ObjectType, orDocEntry, orDocNum, modelDate,
                        modelDueDate, modelDescription, modelCardCode, modelCardName);
                    toReturn.Add(result);
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Queries each database in turn, so results come out grouped by database in the order the
        /// request lists them.
        /// </summary>
        private static IEnumerable<ObjectSearchResult> FindActivities(string apiKey, IEnumerable<string> dataBases, SearchDefinitionObject searchDefinitionObject)
        {
            var results=new List<ObjectSearchResult>();
            foreach (var database in dataBases)
            {
                var toAdd = GetActivitiesFromDatabase(apiKey, database, searchDefinitionObject);
                results.AddRange(toAdd);
            }
            return results;
        }

        private static IEnumerable<ObjectSearchResult> GetActivitiesFromDatabase(string apiKey, string database, SearchDefinitionObject searchDefinitionObject)
        {
            var toReturn = new List<ObjectSearchResult>();
            var searchTerm = searchDefinitionObject.SearchTerm;
            var quotedDatabase = database == null ? database : database.Replace("]", "]]");
            var sb = new SqlBuilder();
            // Only for the Company factory type is the query prefixed with READ UNCOMMITTED, which
            // lets it read without waiting on locks held by open transactions, at the cost of
            // possibly seeing uncommitted rows.
            if (DatabaseFactoryController.GetFactoryType(apiKey) == FactoryType.Company)
            {
                sb.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            }
            sb.AppendFormat("SELECT ");
            sb.AppendFormat("T0.ClgCode                            AS ActivityCode,");
            sb.AppendFormat("T0.Action                             AS Action,");
            sb.AppendFormat("T0.Details                            AS Details,");
            sb.AppendFormat("T0.CntctDate                          AS ActivityAddedDate,");
            sb.AppendFormat("T0.Recontact                          AS ActivityStartDate,");
            sb.AppendFormat("T0.BeginTime                          AS ActivityStartTime,");
            // The -1 defaults stand in for a missing attendee and are what the employee and user
            // branches further down test against.
            sb.AppendFormat("ISNULL(T0.AttendEmpl,-1)              AS Employee,");
            sb.AppendFormat("ISNULL(T0.AttendUser,-1)              AS B1User,");
            sb.AppendFormat("ISNULL(t2.lastName,'')                AS EmployeeName,");
            sb.AppendFormat("ISNULL(t3.U_NAME,'')                  AS UserName,");
            sb.AppendFormat("T0.RecurPat                           AS Recurring,");
            sb.AppendFormat("T0.Notes                              AS Content");
            sb.AppendFormat("FROM [{0}].dbo.OCLG T0",quotedDatabase);
            // LEFT JOINs keep activities that have no matching partner, employee or user row; the
            // missing names come back as empty strings through ISNULL.
            sb.AppendFormat("LEFT JOIN [{0}].dbo.OCRD T1 ON T1.CardCode = T0.CardCode",quotedDatabase);
            sb.AppendFormat("LEFT JOIN [{0}].dbo.OHEM T2 ON T0.AttendEmpl = T2.empID",quotedDatabase);
            sb.AppendFormat("LEFT JOIN [{0}].dbo.OUSR T3 ON T0.AttendUser = T3.USERID",quotedDatabase);
            // Matches on partner code or name as a case-insensitive substring, or on the exact
            // activity number, and returns only open activities that have no parentId.
            sb.AppendFormat("WHERE (UPPER(T0.CardCode) LIKE UPPER(N'%'+@SearchKeyword+N'%') OR UPPER(T1.CardName) LIKE UPPER(N'%'+@SearchKeyword+N'%') OR T0.ClgCode = @KeywordAsInteger)  AND T0.Closed = 'N' AND T0.parentId IS NULL");
            var dl = DatabaseFactoryController.GetDataLayer(apiKey);
            var command = new DataLayerCommand(sb.ToString());
            command.AddParameter("@SearchKeyword", searchTerm);
            int id;
            // A numeric term such as 42 is also matched against ClgCode; a term like ACME binds -1
            // instead, so the parameter always exists for the SQL text.
            if (Int32.TryParse(searchTerm, out id))
            {
                command.AddParameter("@KeywordAsInteger", id);
            }
            else
            {
                command.AddParameter("@KeywordAsInteger", -1);
            }
            using(var dr = dl.GetRecords(command, default(QueryParsingOptions)))
            {
                foreach(var row in dr.Rows)
                {
                    var modelActivityCode = row.GetValueAsString("ActivityCode");
                    var modelAction = row.GetValueAsString("Action");
                    var modelActionName = ActivityActionCodeToNameHelper.GetName(modelAction);
                    var modelDetails = row.GetValueAsString("Details");
                    var modelActivityAddedDate = row.GetValueAsDateTime("ActivityAddedDate");
                    var modelActivityStartDate = row.GetValueAsDateTime("ActivityStartDate");
                    // BeginTime is read as a string and handed to B1Time, whose GetAsDateTime
                    // produces the start time stored on the model.
                    var b1TimeActivityStartTime = new B1Time(row.GetValueAsString("ActivityStartTime").ToString(CultureInfo.InvariantCulture));
                    var modelActivityStartTime = b1TimeActivityStartTime.GetAsDateTime();
                    var modelSelectedActivityUserTypeAndId = new SelectedActivityUserTypeAndId();
                    var empId = row.GetValueAsInteger("Employee");
                    var userId = row.GetValueAsInteger("B1User");
                    var employeeName = row.GetValueAsString("EmployeeName");
                    var userName = row.GetValueAsString("UserName");
                    var name = string.Empty;
                    // An assigned employee takes precedence over an assigned user; when both are
                    // -1 the type and id keep their defaults and the name stays empty.
                    if (empId != -1)
                    {
                        modelSelectedActivityUserTypeAndId.Id = empId;
                        modelSelectedActivityUserTypeAndId.UserType = UserType.Employee;
                        name = employeeName;
                    }
                    else if (userId != -1)
                    {
                        modelSelectedActivityUserTypeAndId.Id = userId;
                        modelSelectedActivityUserTypeAndId.UserType = UserType.B1User;
                        name = userName;
                    }
                    var modelRecurring = row.GetValueAsString("Recurring");
                    var modelRecurrencePattern = RecurrencePattern.None;
                    // Upper-casing first lets a lowercase d map to Daily; any letter outside N, D,
                    // W, M and A leaves the pattern at None.
                    switch (modelRecurring.ToUpperInvariant())
                    {
                        case "N":
                            modelRecurrencePattern = RecurrencePattern.None;
                            break;
                        case "D":
                            modelRecurrencePattern = RecurrencePattern.Daily;
                            break;
                        case "W":
                            modelRecurrencePattern = RecurrencePattern.Weekly;
                            break;
                        case "M":
                            modelRecurrencePattern = RecurrencePattern.Monthly;
                            break;
                        case "A":
                            modelRecurrencePattern = RecurrencePattern.Yearly;
                            break;
                    }
                    var modelContent = row.GetValueAsString("Content");
                    var model = new B1Activity();
                    // The code was read as a string so that it can also serve as the result key
                    // below, and it is converted to an integer only for the model.
                    model.ActivityCode = Convert.ToInt32(modelActivityCode);
                    model.Action = modelAction;
                    model.GetAction = modelActionName;
                    model.Details = modelDetails;
                    model.ActivityAddedDate = modelActivityAddedDate;
                    model.ActivityStartDate = modelActivityStartDate;
                    model.ActivityStartTime = modelActivityStartTime;
                    model.SelectedActivityUserTypeAndId = modelSelectedActivityUserTypeAndId;
                    model.RecurrencePattern = modelRecurrencePattern;
                    model.Content = modelContent;
                    model.Name = name;

                    // Activity results are keyed by activity code and labelled with the Details
                    // text rather than a partner name.
                    var toAdd = new ObjectSearchResult(modelActivityCode, database, modelDetails, ObjectType.B1Activity);
                    toAdd.B1Activity = model;
                    toReturn.Add(toAdd);
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Runs the business-partner query against every listed database and appends results in
        /// that order.
        /// </summary>
        private static IEnumerable<ObjectSearchResult> FindBusinessPartners(string apikey, IEnumerable<string> dataBases, SearchDefinitionObject searchDefinitionObject)
        {
            var results = new List<ObjectSearchResult>();
            foreach (var database in dataBases)
            {
                var toAdd = GetBusinessPartnersFromDatabase(apikey, database, searchDefinitionObject);
                results.AddRange(toAdd);
            }
            return results;
        }

        private static IEnumerable<ObjectSearchResult> GetBusinessPartnersFromDatabase(string apikey, string database, SearchDefinitionObject searchDefinitionObject)
        {
            var toReturn = new List<ObjectSearchResult>();
            var searchTerm = searchDefinitionObject.SearchTerm;
            var factoryType = DatabaseFactoryController.GetFactoryType(apikey);
            var quotedDatabase = database == null ? database : database.Replace("]", "]]");
            var sb = new SqlBuilder();
            // Applies the same Company-only READ UNCOMMITTED prefix as the activity query.
            if (factoryType == FactoryType.Company)
            {
                sb.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            }
            sb.AppendFormat("SELECT T0.CardCode,");
            sb.AppendFormat("T0.CardName,");
            sb.AppendFormat("T0.CardType");
            sb.AppendFormat("FROM [{0}].dbo.OCRD T0",quotedDatabase);
            // Only partners whose validFor flag is Y are returned, matched by case-insensitive
            // substring on code or name.
            sb.AppendFormat("WHERE (UPPER(T0.CardCode) LIKE UPPER(N'%'+@SearchTerm+N'%') OR UPPER(T0.CardName) LIKE UPPER(N'%'+@SearchTerm+N'%')) ");
            sb.AppendFormat("AND T0.validFor = 'Y' ");
            var dl = DatabaseFactoryController.GetDataLayer(apikey);
            var command = new DataLayerCommand(sb.ToString());
            // A null term is bound as an empty string, so the pattern becomes %% and every valid
            // partner with a non-null code or name is returned.
            command.AddParameter("@SearchTerm", searchTerm ?? string.Empty);
            using(var dr = dl.GetRecords(command, default(QueryParsingOptions)))
            {
                foreach(var row in dr.Rows)
                {
                    var modelCardCode = row.GetValueAsString("CardCode");
                    var modelCardName = row.GetValueAsString("CardName");
                    // Partner results carry only code, database, name and the fixed
                    // business-partner type, with no document or activity payload attached.
                    var toAdd = new ObjectSearchResult(modelCardCode, database, modelCardName, ObjectType.B1BusinessPartner);
                    toReturn.Add(toAdd);
                }
            }
            return toReturn;
        }
    }
}
