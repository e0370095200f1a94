/*
 * Stores, lists and removes email tracking records kept in a @BOY_F3_TRACK table inside each
 * business database, reaching the database through a data layer chosen either by API key or by
 * connection information. The two list methods share one SELECT body built by
 * GetCommonTrackingSql. That body works out who tracked each email and the display number of the
 * linked document; the two methods then differ in row limit and in how they return their rows.
 * Track replaces null text fields with empty strings. It then either writes to the database named
 * in the request or searches the subscription's databases for the contact email and writes to the
 * first one that matches. AddTracking emits an INSERT for the connection's dialect, keyed by a
 * 30-character string from GetNextGuid. Database names spliced into SQL pass through
 * EscapeDatabaseName, while row values are sent as parameters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using B1Connector.Interface.Interface;
using B1Connector.Interface.Model;
using B1Connector.Shared.Control;
using B1Connector.Shared.Model;
using B1Outlook.Shared.Model.Request.Objects;
using B1Outlook.Shared.Model.Response.Objects;
using Elderix.Utilities;
using Connector.Web.Shared.Model;
using SBO.DataAccess;

namespace B1Outlook.Server.Control
{
    /// <summary>
    /// Contains methods for handling tracking calls from OutlookService
    /// </summary>
    public static class TrackingRequestController
    {
        /// <summary>
        /// Returns every tracked email for the request's card code, newest received first, with the
        /// request's database name copied into each result rather than read from the row.
        /// </summary>
        public static List<AllTrackedResponse> GetAllTracking(string apiKey, AllTrackedRequest trackedRequest)
        {
            // empty response
            var response = new List<AllTrackedResponse>();
            
            // collect DB factory type
            var factoryType = DatabaseFactoryController.GetFactoryType(apiKey);

            // generate sql builder
            var sb = new SqlBuilder();

            // solution to get deadlock error in MSSQL https://social.msdn.microsoft.com/Forums/en-US/6b139048-7e08-40b9-9704-21387506c289/database-lock-while-accessing-oserial?forum=sbo2007
            // important to make sure get always get correct
            if (factoryType == FactoryType.MsSql)
            {
                // Sent only for the MsSql factory type, so the SELECT that follows reads without
                // waiting on locks held by other transactions, and may therefore see rows those
                // transactions have not yet committed.
                sb.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            }

            // The column list, FROM, WHERE and ORDER BY all come from GetCommonTrackingSql, so
            // only the SELECT keyword is written here; with no row limit, every record for the
            // card code is returned.
            sb.AppendFormat("SELECT ");
            GetCommonTrackingSql(trackedRequest, sb);

            // create actual data command
            var cmd = new DataLayerCommand(sb.ToString());
            // Binds the @CardCode placeholder written by GetCommonTrackingSql, so the card code
            // never enters the SQL text itself.
            cmd.AddParameter("@CardCode", trackedRequest.CardCode);

            // iterate over records and create
            using (var rows = DatabaseFactoryController.GetDataLayer(apiKey).GetRecords(cmd))
            {
                // Each row becomes one AllTrackedResponse in query order; when no rows match, the
                // method returns an empty list, not null.
                foreach (var row in rows.Rows)
                {
                    // setup attributes
                    var trackingId = row.GetValueAsString("Code");
                    var guid = row.GetValueAsString("U_BOY_EMAILGUID");
                    // CreatedBy is the computed alias from GetCommonTrackingSql: a user name, else
                    // an employee's first and last name, else the raw user email.
                    var whoTracked = row.GetValueAsString("CreatedBy");
                    var email = row.GetValueAsString("U_BOY_USEREMAIL");
                    var subject = row.GetValueAsString("U_BOY_SUBJECT");
                    var trackedDate = row.GetValueAsDateTime("U_BOY_TRACKEDDATE");
                    var recieveDate = row.GetValueAsDateTime("U_BOY_RECIEVED");
                    var bpCode = row.GetValueAsString("U_BOY_BPCODE");
                    var contactCode = row.GetValueAsInteger("U_BOY_CONTCODE");
                    var contactEmail = row.GetValueAsString("U_BOY_CONTEMAIL");
                    // The stored integer is cast straight to ObjectType with no range check, so a
                    // value with no matching enum member still passes through as a cast value.
                    var objectType = (ObjectType) row.GetValueAsInteger("U_BOY_LINKEDOJBT");
                    var primaryKey = row.GetValueAsString("U_BOY_LINKEDKEY");
                    // Number is the alias computed by the CASE expression in GetCommonTrackingSql,
                    // read back as text.
                    var displayNumber = row.GetValueAsString("Number");
                    // The CASE falls back to 0 for object types it does not list, and that "0" is
                    // shown as an empty string; for example a linked type of 4 gives Number "0"
                    // and an empty display number.
                    displayNumber = displayNumber == "0" ? string.Empty : displayNumber;

                    // create response
                    var newResponses = new AllTrackedResponse(trackingId, guid, email, whoTracked, trackedRequest.Database, trackedDate, recieveDate, bpCode, contactCode, contactEmail, subject, objectType, primaryKey, displayNumber);

                    // add to response list
                    response.Add(newResponses);
                }
            }

            // return responses
            return response;
        }

        /// <summary>
        /// Runs the same query as GetAllTracking but keeps only ten rows, and wraps them together
        /// with the request's database and card code.
        /// </summary>
        internal static TopTrackingResponse GetTop10Trackings(string apiKey, AllTrackedRequest trackedRequest)
        {
            // empty response
            var response = new List<AllTrackedResponse>();

            // collect DB factory type
            var factoryType = DatabaseFactoryController.GetFactoryType(apiKey);

            // generate sql builder
            var sb = new SqlBuilder();

            // solution to get deadlock error in MSSQL https://social.msdn.microsoft.com/Forums/en-US/6b139048-7e08-40b9-9704-21387506c289/database-lock-while-accessing-oserial?forum=sbo2007
            // important to make sure get always get correct
            if (factoryType == FactoryType.MsSql)
            {
                // Same lock-free read setting as in GetAllTracking, again only for MsSql.
                sb.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            }

            // Because GetCommonTrackingSql ends with ORDER BY received date descending, TOP 10
            // keeps the ten most recently received tracked emails for the card code.
            sb.AppendFormat("SELECT TOP 10");
            GetCommonTrackingSql(trackedRequest, sb);

            // create actual data command
            var cmd = new DataLayerCommand(sb.ToString());
            // The same single parameter as in GetAllTracking, since both methods share the WHERE
            // clause.
            cmd.AddParameter("@CardCode", trackedRequest.CardCode);

            // iterate over records and create
            using (var rows = DatabaseFactoryController.GetDataLayer(apiKey).GetRecords(cmd))
            {
                // Number is passed through as read here, so an unlisted object type shows as "0"
                // and not as an empty string.
                foreach (var row in rows.Rows)
                {
                    // setup attributes
                    var trackingId = row.GetValueAsString("Code");
                    var guid = row.GetValueAsString("U_BOY_EMAILGUID");
                    var whoTracked = row.GetValueAsString("CreatedBy");
                    var email = row.GetValueAsString("U_BOY_USEREMAIL");
                    var subject = row.GetValueAsString("U_BOY_SUBJECT");
                    var trackedDate = row.GetValueAsDateTime("U_BOY_TRACKEDDATE");
                    var recieveDate = row.GetValueAsDateTime("U_BOY_RECIEVED");
                    var bpCode = row.GetValueAsString("U_BOY_BPCODE");
                    var contactCode = row.GetValueAsInteger("U_BOY_CONTCODE");
                    var contactEmail = row.GetValueAsString("U_BOY_CONTEMAIL");
                    var objectType = (ObjectType)row.GetValueAsInteger("U_BOY_LINKEDOJBT");
                    var primaryKey = row.GetValueAsString("U_BOY_LINKEDKEY");
                    var displayNumber = row.GetValueAsString("Number");

                    // create response
                    var newResponses = new AllTrackedResponse(trackingId, guid, email, whoTracked, trackedRequest.Database, trackedDate, recieveDate, bpCode, contactCode, contactEmail, subject, objectType, primaryKey, displayNumber);

                    // add to response list
                    response.Add(newResponses);
                }
            }

            // return responses
            return new TopTrackingResponse(trackedRequest.Database, trackedRequest.CardCode, response);
        }

        private static void GetCommonTrackingSql(AllTrackedRequest trackedRequest, SqlBuilder sql)
        {
            // escape database name used inside brackets
            var database = EscapeDatabaseName(trackedRequest.Database);

            // select appropriate fields
            sql.AppendFormat("T0.Code,");
            // Each U_ column name is built from the suffix passed as the format argument, giving
            // T0.U_BOY_EMAILGUID here; the row readers use these full names.
            sql.AppendFormat("T0.U_{0},", "BOY_EMAILGUID");
            // CreatedBy is resolved through nested ISNULLs. It first takes a user whose E_Mail
            // equals the tracking user email, then an OHEM employee with that email, and finally
            // the email itself. MAX makes each subquery return a single value even when several
            // rows share one email.
            sql.AppendFormat("ISNULL("); // check if null
            // try to find user email in SAP OUSR partners
            sql.AppendFormat("(SELECT MAX(TS0.U_NAME) FROM [{0}].dbo.OUSR TS0 WHERE T0.U_BOY_USEREMAIL = TS0.E_Mail),", database);
            // try to find user email in Human Resources (since HR users can track in Outlook without being an ERP user.)
            sql.AppendFormat("ISNULL((SELECT MAX(TS1.firstName + ' ' + TS1.lastName) FROM [{0}].dbo.OHEM TS1 WHERE T0.U_BOY_USEREMAIL = TS1.email), T0.U_BOY_USEREMAIL)", database);
            // Closes the outer ISNULL and names the result CreatedBy, which both list methods
            // read.
            sql.AppendFormat("  ) AS CreatedBy,"); // ends ISNULL block with two closing parathesis
            // get rest of fields
            sql.AppendFormat("T0.U_{0},", "BOY_SUBJECT");
            // Written as U_BOY_TRACKEDDATE; GetAllTracking reads it back as a DateTime.
            sql.AppendFormat("T0.U_{0},", "BOY_TRACKEDDATE");
            sql.AppendFormat("T0.U_{0},", "BOY_RECIEVED");
            sql.AppendFormat("T0.U_{0},", "BOY_BPCODE");
            sql.AppendFormat("T0.U_{0},", "BOY_CONTCODE");
            sql.AppendFormat("T0.U_{0},", "BOY_CONTEMAIL");
            sql.AppendFormat("T0.U_{0},", "BOY_LINKEDOJBT");
            sql.AppendFormat("T0.U_{0},", "BOY_LINKEDKEY");
            // The user email is also selected on its own, so callers get both the raw email and
            // the resolved CreatedBy name.
            sql.AppendFormat("T0.U_{0},", "BOY_USEREMAIL");
            //create intelligence in select query by case statement to determine what is being tracked and SQL to corresponding document
            sql.AppendFormat("CASE T0.U_BOY_LINKEDOJBT");
            // Each WHEN fetches DocNum from the table named on its line. It matches the row's text
            // key against DocEntry cast to NVARCHAR(254), because U_BOY_LINKEDKEY stores the key
            // as a string.
            sql.AppendFormat("WHEN 17 THEN (SELECT TS0.DocNum FROM [{0}].dbo.ORDR TS0 WHERE CAST(TS0.DocEntry AS NVARCHAR(254)) = T0.U_BOY_LINKEDKEY)", database);
            sql.AppendFormat("WHEN 13 THEN (SELECT TS0.DocNum FROM [{0}].dbo.OINV TS0 WHERE CAST(TS0.DocEntry AS NVARCHAR(254)) = T0.U_BOY_LINKEDKEY)", database);
            sql.AppendFormat("WHEN 23 THEN (SELECT TS0.DocNum FROM [{0}].dbo.OQUT TS0 WHERE CAST(TS0.DocEntry AS NVARCHAR(254)) = T0.U_BOY_LINKEDKEY)", database);
            sql.AppendFormat("WHEN 540000988 THEN (SELECT TS0.DocNum FROM [{0}].dbo.OPQT TS0 WHERE CAST(TS0.DocEntry AS NVARCHAR(254)) = T0.U_BOY_LINKEDKEY)", database);
            sql.AppendFormat("WHEN 22 THEN (SELECT TS0.DocNum FROM [{0}].dbo.OPOR TS0 WHERE CAST(TS0.DocEntry AS NVARCHAR(254)) = T0.U_BOY_LINKEDKEY)", database);
            sql.AppendFormat("WHEN 18 THEN (SELECT TS0.DocNum FROM [{0}].dbo.OPCH TS0 WHERE CAST(TS0.DocEntry AS NVARCHAR(254)) = T0.U_BOY_LINKEDKEY)", database);
            // This table is matched on callID, not on DocEntry.
            sql.AppendFormat("WHEN 191 THEN (SELECT TS0.DocNum FROM [{0}].dbo.OSCL TS0 WHERE CAST(TS0.callID AS NVARCHAR(254)) = T0.U_BOY_LINKEDKEY)", database);
            sql.AppendFormat("WHEN 46 THEN (SELECT TS0.DocNum FROM [{0}].dbo.OVPM TS0 WHERE CAST(TS0.DocEntry AS NVARCHAR(254)) = T0.U_BOY_LINKEDKEY)", database);
            sql.AppendFormat("WHEN 24 THEN (SELECT TS0.DocNum FROM [{0}].dbo.ORCT TS0 WHERE CAST(TS0.DocEntry AS NVARCHAR(254)) = T0.U_BOY_LINKEDKEY)", database);
            // For this type and the next one, the stored key itself becomes the display number and
            // no lookup is done.
            sql.AppendFormat("WHEN 33 THEN T0.U_BOY_LINKEDKEY"); // activities does not have an actual doc number, return the activities ID
            sql.AppendFormat("WHEN 97 THEN T0.U_BOY_LINKEDKEY"); // oppotrutnity does not need doc conversion, return the oppotrutnity ID
            // Any object type not listed above yields 0, which GetAllTracking turns into an empty
            // display number.
            sql.AppendFormat("ELSE 0 ");
            sql.AppendFormat("END AS Number");
            // from table
            sql.AppendFormat("FROM [{0}].dbo.[@{1}] T0", database, "BOY_F3_TRACK");
            // where filtering
            sql.AppendFormat("WHERE T0.U_{0} = @CardCode", "BOY_BPCODE");
            // Newest received date first; GetTop10Trackings depends on this order to choose its
            // ten rows.
            sql.AppendFormat(" ORDER BY T0.U_{0} DESC", "BOY_RECIEVED");
        }

        /// <summary>
        /// Handles tracking requests from client
        /// </summary>
        /// <param name="headerPacket"></param>
        /// <param name="trackingRequest"></param>
        internal static void Track(HeaderPacket headerPacket, TrackingRequest trackingRequest)
        {
            // check for empty
            if (string.IsNullOrEmpty(trackingRequest.LinkedObjectPrimaryKey))
            {
                // Null text fields are replaced with empty strings before the insert; EmailGuid
                // and BpCode are not changed by these checks.
                trackingRequest.LinkedObjectPrimaryKey = string.Empty;
            }

            if (string.IsNullOrEmpty(trackingRequest.Subject))
            {
                trackingRequest.Subject = string.Empty;
            }

            if (string.IsNullOrEmpty(trackingRequest.EmailBody))
            {
                trackingRequest.EmailBody = string.Empty;
            }

            if (string.IsNullOrEmpty(trackingRequest.UserEmail))
            {
                trackingRequest.UserEmail = string.Empty;
            }

            if (string.IsNullOrEmpty(trackingRequest.ContactEmail))
            {
                trackingRequest.ContactEmail = string.Empty;
            }

            // if database not set
            if (string.IsNullOrEmpty(trackingRequest.Database))
            {
                // remember whether bpcode was passed by the caller
                var bpCodeGiven = !string.IsNullOrEmpty(trackingRequest.BpCode);
                // Only the first database whose contact lookup succeeds gets the insert; later
                // databases are still visited but skipped because of this flag. If no database
                // matches, nothing is written and no error is raised.
                var tracked = false;

                // find db by email 
                foreach (var database in SubscriptionController.GetSubscriptionFromApiKey(headerPacket.ApiKey).SapDatabases)
                {
                    // if not tracked yet
                    if (!tracked)
                    {
                        // collect bpcode
                        var myContactDetails = ContactController.GetContactCodeAndBpCardCodeFromEmail(headerPacket.ApiKey, database.Database, trackingRequest.ContactEmail);

                        // skip database if contact not found, or found for another bpcode than the one passed
                        if (myContactDetails == null || bpCodeGiven && myContactDetails.CardCode != trackingRequest.BpCode) continue;

                        // assign 
                        trackingRequest.BpCode = myContactDetails.CardCode;
                        // The request object is changed in place, so AddTracking writes the card
                        // code and contact code found in that database.
                        trackingRequest.ContactCode = myContactDetails.ContactCode;
                        
                        // track on DB
                        AddTracking(headerPacket, trackingRequest, database.Database);
                        // Set after AddTracking returns, so if the insert throws, the exception
                        // leaves the loop and no other database is tried.
                        tracked = true;
                    }
                }
            }
            else
            {
                // When the caller names the database, the contact email is not looked up, and
                // BpCode and ContactCode are written exactly as sent.
                AddTracking(headerPacket, trackingRequest, trackingRequest.Database);
            }
        }

        /// <summary>
        /// Connection information comes from the header together with the target database, so the
        /// insert goes to that database. The INSERT text depends on the factory type; any type
        /// other than MsSql or Hana throws ArgumentOutOfRangeException before anything is written.
        /// </summary>
        private static void AddTracking(HeaderPacket headerPacket, TrackingRequest trackingRequest, string databaseName)
        {
            // collect sapconnectioninfo
            var sapConnectioninfo = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(headerPacket, databaseName);
            
            // gets the data layer by connection info passed
            var dl = DatabaseFactoryController.GetDataLayer(sapConnectioninfo);

            // get next guid
            var insertGuid = GetNextGuid();

            // summary insert
            switch (sapConnectioninfo.FactoryType)
            {
                case FactoryType.MsSql:
                    var sbMssql = new SqlBuilder();

                    // The MsSql form lists its columns, so each value placeholder below must stay
                    // in step with this column list.
                    sbMssql.AppendFormat("INSERT INTO [{0}].dbo.[@{1}] (", EscapeDatabaseName(sapConnectioninfo.Database), "BOY_F3_TRACK");
                    sbMssql.AppendFormat(" [Code],");
                    sbMssql.AppendFormat(" [Name],");
                    sbMssql.AppendFormat(" [U_{0}],", "BOY_USEREMAIL");
                    sbMssql.AppendFormat(" [U_{0}],", "BOY_EMAILGUID");
                    sbMssql.AppendFormat(" [U_{0}],", "BOY_RECIEVED");
                    sbMssql.AppendFormat(" [U_{0}],", "BOY_BPCODE");
                    sbMssql.AppendFormat(" [U_{0}],", "BOY_CONTCODE");
                    sbMssql.AppendFormat(" [U_{0}],", "BOY_CONTEMAIL");
                    sbMssql.AppendFormat(" [U_{0}],", "BOY_SUBJECT");
                    sbMssql.AppendFormat(" [U_{0}],", "BOY_BODY");
                    sbMssql.AppendFormat(" [U_{0}],", "BOY_LINKEDOJBT");
                    sbMssql.AppendFormat(" [U_{0}],", "BOY_LINKEDKEY");
                    sbMssql.AppendFormat(" [U_{0}]", "BOY_TRACKEDDATE");
                    sbMssql.AppendFormat(")");
                    sbMssql.AppendFormat(" VALUES (");
                    sbMssql.AppendFormat(" @Code,");
                    sbMssql.AppendFormat(" @Name,");
                    sbMssql.AppendFormat(" @UserEmail,");
                    sbMssql.AppendFormat(" @EmailGuid,");
                    sbMssql.AppendFormat(" @Recieved,");
                    sbMssql.AppendFormat(" @BpCode,");
                    sbMssql.AppendFormat(" @ContactCode,");
                    sbMssql.AppendFormat(" @ContactEmail,");
                    sbMssql.AppendFormat(" @Subject,");
                    sbMssql.AppendFormat(" @EmailBody,");
                    sbMssql.AppendFormat(" @LinkedObjectType,");
                    sbMssql.AppendFormat(" @LinkedObjectPrimaryKey,");
                    sbMssql.AppendFormat(" @TrackedDate");
                    sbMssql.AppendFormat(" )");
                    var cmdMssql = new DataLayerCommand(sbMssql.ToString());
                    
                    // The same generated 30-character string fills both Code and Name.
                    cmdMssql.AddParameter("@Code", insertGuid);
                    cmdMssql.AddParameter("@Name", insertGuid);
                    // Text values are cut to column limits with ShortenString: 254 for the emails,
                    // guid and linked key, 15 for the card code and 256000 for the body; Subject
                    // is passed with no limit.
                    cmdMssql.AddParameter("@UserEmail", trackingRequest.UserEmail.ShortenString(254));
                    cmdMssql.AddParameter("@EmailGuid", trackingRequest.EmailGuid.ShortenString(254));
                    cmdMssql.AddParameter("@TrackedDate", trackingRequest.TrackedDate, DateTimeParameterOptions.AddNullHandling);
                    cmdMssql.AddParameter("@Recieved", trackingRequest.Recieved, DateTimeParameterOptions.AddNullHandling);
                    cmdMssql.AddParameter("@BpCode", trackingRequest.BpCode.ShortenString(15));
                    cmdMssql.AddParameter("@ContactCode", trackingRequest.ContactCode);
                    cmdMssql.AddParameter("@ContactEmail", trackingRequest.ContactEmail.ShortenString(254));
                    cmdMssql.AddParameter("@Subject", trackingRequest.Subject);
                    cmdMssql.AddParameter("@EmailBody", trackingRequest.EmailBody.ShortenString(256000));
                    // The enum is stored as its integer value, which the CASE in
                    // GetCommonTrackingSql later matches against.
                    cmdMssql.AddParameter("@LinkedObjectType", Convert.ToInt32(trackingRequest.LinkedObjectType));
                    cmdMssql.AddParameter("@LinkedObjectPrimaryKey", trackingRequest.LinkedObjectPrimaryKey.ShortenString(254));
                    dl.ExecuteCommand(cmdMssql);
                    break;
                case FactoryType.Hana:
                    var sbHana = new SqlBuilder();
                    // No column list is given here, so values go into the table's columns by
                    // position, and the placeholders below must follow the table's column order.
                    sbHana.AppendFormat("INSERT INTO [{0}].dbo.[@{1}] ", EscapeDatabaseName(sapConnectioninfo.Database), "BOY_F3_TRACK");
                    sbHana.AppendFormat(" VALUES (");
                    sbHana.AppendFormat(" @Code,");
                    sbHana.AppendFormat(" @Name,");
                    sbHana.AppendFormat(" @UserEmail,");
                    sbHana.AppendFormat(" @EmailGuid,");
                    sbHana.AppendFormat(" @Recieved,");
                    sbHana.AppendFormat(" @BpCode,");
                    sbHana.AppendFormat(" @ContactCode,");
                    sbHana.AppendFormat(" @ContactEmail,");
                    sbHana.AppendFormat(" @Subject,");
                    sbHana.AppendFormat(" @EmailBody,");
                    sbHana.AppendFormat(" @LinkedObjectType,");
                    sbHana.AppendFormat(" @LinkedObjectPrimaryKey,");
                    sbHana.AppendFormat(" @TrackedDate");
                    sbHana.AppendFormat(" )");
                    var cmdHana = new DataLayerCommand(sbHana.ToString());
                    
                    // The parameters match the MsSql branch value for value, including the shared
                    // generated key for Code and Name.
                    cmdHana.AddParameter("@Code", insertGuid);
                    cmdHana.AddParameter("@Name", insertGuid);
                    cmdHana.AddParameter("@UserEmail", trackingRequest.UserEmail.ShortenString(254));
                    cmdHana.AddParameter("@EmailGuid", trackingRequest.EmailGuid.ShortenString(254));
                    cmdHana.AddParameter("@Recieved", trackingRequest.Recieved, DateTimeParameterOptions.AddNullHandling);
                    cmdHana.AddParameter("@BpCode", trackingRequest.BpCode.ShortenString(15));
                    cmdHana.AddParameter("@ContactCode", trackingRequest.ContactCode);
                    cmdHana.AddParameter("@ContactEmail", trackingRequest.ContactEmail.ShortenString(254));
                    cmdHana.AddParameter("@Subject", trackingRequest.Subject);
                    cmdHana.AddParameter("@EmailBody", trackingRequest.EmailBody.ShortenString(256000));
                    cmdHana.AddParameter("@LinkedObjectType", Convert.ToInt32(trackingRequest.LinkedObjectType));
                    cmdHana.AddParameter("@LinkedObjectPrimaryKey", trackingRequest.LinkedObjectPrimaryKey.ShortenString(254));
                    cmdHana.AddParameter("@TrackedDate", trackingRequest.TrackedDate, DateTimeParameterOptions.AddNullHandling);
                    dl.ExecuteCommand(cmdHana);
                    break;
                default:
                    // Reached for any factory type other than the two handled above; nothing has
                    // been written at that point.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Gets new guid that is most likely unique
        /// </summary>
        /// <returns></returns>
        public static string GetNextGuid()
        {
            // base64 encoded guid
            string guidString = Convert.ToBase64String(Guid.NewGuid().ToByteArray());

            // make sure string is 30 characters
            while (guidString.Length < 30)
            {
                // set random seed by stopwatch timestamp
                var random = new Random(new Random(unchecked((int)Stopwatch.GetTimestamp())).Next());

                // get random letter
                char letter = Convert.ToChar(Convert.ToInt32(Math.Floor(26 * random.NextDouble() + 65)));

                // add new char at random position
                guidString = guidString.Insert(random.Next(0, guidString.Length),  letter.ToString());
            }

            // make sure not longer than 30 chars
            if (guidString.Length > 30)
            {
                // A Guid's 16 bytes encode to 24 Base64 characters, "==" padding included, so the
                // loop above inserts 6 random capital letters (65 plus the floor of 26 times a
                // fraction below 1 gives A to Z). Each letter goes at a position before the
                // current last character, giving 30 characters that may still contain '+', '/' and
                // '='.
                guidString = guidString.Substring(0, 30);
            }

            // return
            return guidString;
        }

        /// <summary>
        /// Untracks 
        /// </summary>
        public static UntrackingResponse HandleUntrackingRequest(string apiKey, UnTrackingRequest untrackingRequest)
        {
            // gets the data layer by apikey passed
            var dl = DatabaseFactoryController.GetDataLayer(apiKey);

            // delete tracking
            var sb = new SqlBuilder();
            // Removes the single record whose Code equals the tracking code, in the database named
            // by the request.
            sb.AppendFormat("DELETE FROM ");
            sb.AppendFormat("[{0}].dbo.[@{1}] ", EscapeDatabaseName(untrackingRequest.Database), "BOY_F3_TRACK");
            sb.AppendFormat("WHERE Code = @Code ");

            // The data layer comes from the API key, while the table's database comes from the
            // request.
            var cmd = new DataLayerCommand(sb.ToString());
            cmd.AddParameter("@Code", untrackingRequest.TrackingCode);

            // The response reports true once the command returns, whether or not any row matched.
            dl.ExecuteCommand(cmd);

            // return sent back
            return new UntrackingResponse(true);
        }

        /// <summary>
        /// Untracks 
        /// </summary>
        public static UntrackAllResponse HandleUntrackAllRequest(string apiKey, UnTrackAllRequest untrackingAllRequest)
        {
            // gets the data layer by apikey passed
            var dl = DatabaseFactoryController.GetDataLayer(apiKey);

            // delete tracking
            var sb = new SqlBuilder();
            // Removes every record that shares the email guid in the named database, that is, all
            // entries tracked for the same email.
            sb.AppendFormat("DELETE FROM ");
            sb.AppendFormat("[{0}].dbo.[@{1}] ", EscapeDatabaseName(untrackingAllRequest.Database), "BOY_F3_TRACK");
            sb.AppendFormat("WHERE U_BOY_EMAILGUID = @Guid ");
            
            var cmd = new DataLayerCommand(sb.ToString());
            // The guid is bound as a parameter and matched exactly against U_BOY_EMAILGUID.
            cmd.AddParameter("@Guid", untrackingAllRequest.EmailGuid);

            // As with single untracking, the response is true once the command returns, even if no
            // rows were deleted.
            dl.ExecuteCommand(cmd);

            // return sent back
            return new UntrackAllResponse(true);
        }

        /// <summary>
        /// Gets single tracking data from request
        /// </summary>
        /// <param name="apiKey"></param>
        /// <param name="singleTrackingDataRequest"></param>
        /// <returns></returns>
        public static SingleTrackingDataResponse GetSingleTrackingData(string apiKey, SingleTrackingDataRequest singleTrackingDataRequest)
        {
            // set default
            SingleTrackingDataResponse response = new SingleTrackingDataResponse();

            // select
            var sb = new SqlBuilder();
            // Only the stored body is read; the list queries leave this column out.
            sb.AppendFormat("SELECT ");
            sb.AppendFormat("T0.U_{0}", "BOY_BODY");
            sb.AppendFormat("FROM [{0}].dbo.[@{1}] T0", EscapeDatabaseName(singleTrackingDataRequest.Database), "BOY_F3_TRACK");
            sb.AppendFormat("WHERE T0.Code = @TrackId");

            // create command
            var cmd = new DataLayerCommand(sb.ToString());
            // When no record has this code the method returns null, not the default response
            // created at its start.
            cmd.AddParameter("@TrackId", singleTrackingDataRequest.TrackingCode);

            // get record
            using (var record = DatabaseFactoryController.GetDataLayer(apiKey).GetRecord(cmd))
            {
                // if no row, return null
                if (!record.HasRow) return null;

                // shorten body if too long
                var emailBody = record.GetValueAsString("U_BOY_BODY");
                // Bodies are stored up to 256000 characters but returned cut to 65510; for
                // example, a 70000-character body comes back as its first 65510 characters.
                if (emailBody.Length > 65510)
                {
                    emailBody = emailBody.Substring(0, 65510);
                }

                // set response data
                response = new SingleTrackingDataResponse(emailBody);
            }

            // return
            return response;
        }

        /// <summary>
        /// Escapes closing brackets in a database name that is placed inside square brackets
        /// </summary>
        private static string EscapeDatabaseName(string databaseName)
        {
            // Doubling ']' keeps the name inside its square-bracket identifier: "A]B" becomes
            // "A]]B" and is written as [A]]B]. A null name is returned as null.
            return databaseName == null ? null : databaseName.Replace("]", "]]");
        }
    }
}
