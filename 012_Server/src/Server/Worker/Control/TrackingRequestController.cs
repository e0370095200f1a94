/*
 * Reads, writes and deletes email-tracking rows in the @BOY_F3_TRACK table of a chosen database.
 * GetAllTracking prepends SELECT and an optional TOP, then lets GetCommonTrackingSql add the
 * columns, which resolve the creator's display name and the linked document number in SQL. Track
 * fills empty request strings and, when no database is given, picks one by matching the contact
 * email across the subscription's databases. It optionally creates an activity, then calls
 * AddTracking, which inserts a row keyed by a 30-character generated code. Untracking removes one
 * row with its linked activity or all rows for an email GUID, and GetSingleTrackingData returns a
 * stored body.
 */
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using SBO.DataAccess;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;
using ServerComponent.Worker.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace ServerComponent.Worker.Control
{
    public class TrackingRequestController
    {
        /// <summary>
        /// Every query and command in this class runs through this one instance.
        /// </summary>
        private readonly IDataLayerInstance _dataLayerInstance;
        /// <summary>
        /// Each method asks it for a fresh SqlBuilder, so no statement text is shared between
        /// calls.
        /// </summary>
        private readonly SqlHelper _sqlHelper;

        public TrackingRequestController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
        }

        /// <summary>
        /// Returns one AllTrackedResponse per tracking row whose U_BOY_BPCODE equals
        /// trackedRequest.CardCode, newest received first; the database put into each response is
        /// the request's name as given, not the escaped one.
        /// </summary>
        public List<AllTrackedResponse> GetAllTracking(Common.Interfaces.Model.IAllTrackedRequest trackedRequest)
        {
            List<AllTrackedResponse> list = new();
            SqlBuilder sqlBuilder = _sqlHelper.InitializeSqlBuilder();
            sqlBuilder.AppendFormat("SELECT ");
            // TOP must come straight after SELECT and before the columns GetCommonTrackingSql
            // appends, so this step has to run first. Example: MaxRecords 50 gives "SELECT TOP 50
            // T0.Code,..."; zero or a negative value returns all rows.
            if (trackedRequest.MaxRecords > 0)
            {
                sqlBuilder.AppendFormat("TOP {0} ", trackedRequest.MaxRecords);
            }

            GetCommonTrackingSql(trackedRequest, sqlBuilder);

            DataLayerCommand dataLayerCommand = new DataLayerCommand(sqlBuilder.ToString());
            // @CardCode is the only parameter the shared SQL uses.
            dataLayerCommand.AddParameter("@CardCode", trackedRequest.CardCode);

            using IDataLayerReader records = _dataLayerInstance.GetRecords(dataLayerCommand);

            // The column names read below must match the columns and aliases produced by
            // GetCommonTrackingSql, such as "CreatedBy" and "Number".
            foreach (IDataLayerReaderRow row in records.Rows)
            {
                string code = row.GetValueAsString("Code");
                string emailGuid = row.GetValueAsString("U_BOY_EMAILGUID");
                string createdBy = row.GetValueAsString("CreatedBy");
                string userEmail = row.GetValueAsString("U_BOY_USEREMAIL");
                string subject = row.GetValueAsString("U_BOY_SUBJECT");
                DateTime tracked = row.GetValueAsDateTime("U_BOY_TRACKEDDATE");
                DateTime recieved = row.GetValueAsDateTime("U_BOY_RECIEVED");
                string bpCode = row.GetValueAsString("U_BOY_BPCODE");
                int contCode = row.GetValueAsInteger("U_BOY_CONTCODE");
                string contEmail = row.GetValueAsString("U_BOY_CONTEMAIL");
                // The stored integer is cast straight to ObjectType; a value with no named member
                // still casts without error.
                ObjectType linkedObjectType = (ObjectType)row.GetValueAsInteger("U_BOY_LINKEDOJBT");
                string linkedKey = row.GetValueAsString("U_BOY_LINKEDKEY");
                string number = row.GetValueAsString("Number");
                // The SQL ELSE branch yields 0 when the linked type has no lookup, and that 0 is
                // shown as an empty number here.
                number = number == "0" ? string.Empty : number;

                AllTrackedResponse newTracked = new(code, emailGuid, userEmail, createdBy, trackedRequest.DatabaseToWorkWith, tracked, recieved, bpCode, contCode, contEmail, subject, linkedObjectType, linkedKey, number);
                list.Add(newTracked);
            }

            return list;
        }

        /// <summary>
        /// Doubles "]" so a name can be placed inside a [...] identifier, for example "A]B" becomes
        /// "A]]B"; null returns null.
        /// </summary>
        private static string EscapeIdentifier(string identifier)
        {
            return identifier?.Replace("]", "]]");
        }

        private void GetCommonTrackingSql(IAllTrackedRequest trackedRequest, SqlBuilder sql)
        {
            string database = EscapeIdentifier(trackedRequest.DatabaseToWorkWith);
            sql.AppendFormat("T0.Code,");
            sql.AppendFormat("T0.U_{0},", "BOY_EMAILGUID");
            // CreatedBy falls back in three steps: the OUSR user name whose E_Mail matches, else
            // the OHEM first and last name whose email matches, else the raw user email; MAX
            // collapses several matches to one value.
            sql.AppendFormat("ISNULL(");
            sql.AppendFormat("(SELECT MAX(TS0.U_NAME) FROM [{0}].dbo.OUSR TS0 WHERE T0.U_BOY_USEREMAIL = TS0.E_Mail),", database);
            sql.AppendFormat("ISNULL((SELECT MAX(TS1.firstName + ' ' + TS1.lastName) FROM [{0}].dbo.OHEM TS1 WHERE T0.U_BOY_USEREMAIL = TS1.email), T0.U_BOY_USEREMAIL)", database);
            sql.AppendFormat("  ) AS CreatedBy,");
            sql.AppendFormat("T0.U_{0},", "BOY_SUBJECT");
            sql.AppendFormat("T0.U_{0},", "BOY_TRACKEDDATE");
            sql.AppendFormat("T0.U_{0},", "BOY_RECIEVED");
            sql.AppendFormat("T0.U_{0},", "BOY_BPCODE");
            sql.AppendFormat("T0.U_{0},", "BOY_CONTCODE");
            sql.AppendFormat("T0.U_{0},", "BOY_CONTEMAIL");
            sql.AppendFormat("T0.U_{0},", "BOY_LINKEDOJBT");
            sql.AppendFormat("T0.U_{0},", "BOY_LINKEDKEY");
            sql.AppendFormat("T0.U_{0},", "BOY_USEREMAIL");
            // Number turns the linked key into a document number according to the stored object
            // type. Each lookup compares the key as text by casting DocEntry (callID for one type)
            // to NVARCHAR(254). For two of the types, the key itself is returned as the number.
            sql.AppendFormat("CASE T0.U_BOY_LINKEDOJBT");
            sql.AppendFormat("WHEN 17 THEN (SELECT TS0.DocNum FROM [{0}].dbo.ORDR TS0 WHERE CAST(TS0.DocEntry AS NVARCHAR(254)) = T0.U_BOY_LINKEDKEY)", database);
            sql.AppendFormat("WHEN 13 THEN (SELECT TS0.DocNum FROM [{0}].dbo.OINV TS0 WHERE CAST(TS0.DocEntry AS NVARCHAR(254)) = T0.U_BOY_LINKEDKEY)", database);
            sql.AppendFormat("WHEN 23 THEN (SELECT TS0.DocNum FROM [{0}].dbo.OQUT TS0 WHERE CAST(TS0.DocEntry AS NVARCHAR(254)) = T0.U_BOY_LINKEDKEY)", database);
            sql.AppendFormat("WHEN 540000988 THEN (SELECT TS0.DocNum FROM [{0}].dbo.OPQT TS0 WHERE CAST(TS0.DocEntry AS NVARCHAR(254)) = T0.U_BOY_LINKEDKEY)", database);
            sql.AppendFormat("WHEN 22 THEN (SELECT TS0.DocNum FROM [{0}].dbo.OPOR TS0 WHERE CAST(TS0.DocEntry AS NVARCHAR(254)) = T0.U_BOY_LINKEDKEY)", database);
            sql.AppendFormat("WHEN 18 THEN (SELECT TS0.DocNum FROM [{0}].dbo.OPCH TS0 WHERE CAST(TS0.DocEntry AS NVARCHAR(254)) = T0.U_BOY_LINKEDKEY)", database);
            sql.AppendFormat("WHEN 191 THEN (SELECT TS0.DocNum FROM [{0}].dbo.OSCL TS0 WHERE CAST(TS0.callID AS NVARCHAR(254)) = T0.U_BOY_LINKEDKEY)", database);
            sql.AppendFormat("WHEN 46 THEN (SELECT TS0.DocNum FROM [{0}].dbo.OVPM TS0 WHERE CAST(TS0.DocEntry AS NVARCHAR(254)) = T0.U_BOY_LINKEDKEY)", database);
            sql.AppendFormat("WHEN 24 THEN (SELECT TS0.DocNum FROM [{0}].dbo.ORCT TS0 WHERE CAST(TS0.DocEntry AS NVARCHAR(254)) = T0.U_BOY_LINKEDKEY)", database);
            sql.AppendFormat("WHEN 33 THEN T0.U_BOY_LINKEDKEY");
            sql.AppendFormat("WHEN 97 THEN T0.U_BOY_LINKEDKEY");
            sql.AppendFormat("ELSE 0 ");
            sql.AppendFormat("END AS Number");
            // All reads come from the @BOY_F3_TRACK table of the escaped database name.
            sql.AppendFormat("FROM [{0}].dbo.[@{1}] T0", database, "BOY_F3_TRACK");
            sql.AppendFormat("WHERE T0.U_{0} = @CardCode", "BOY_BPCODE");
            // Newest received first, which is also the order of the returned list.
            sql.AppendFormat(" ORDER BY T0.U_{0} DESC", "BOY_RECIEVED");
        }

        /// <summary>
        /// Mutates the request it is given. Null or empty strings become string.Empty, and BpCode,
        /// ContactCode and DatabaseToWorkWith may be overwritten while a database is being
        /// resolved.
        /// </summary>
        public void Track(HeaderPacket headerPacket, ITrackingRequest trackingRequest)
        {
            if (string.IsNullOrEmpty(trackingRequest.LinkedObjectPrimaryKey))
            {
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

            // With no database given, the subscription's databases are tried in order. The inner
            // check stops all work once one has been assigned, so at most one database gets the
            // row: the first where the contact email is found and, if BpCode is set, the card code
            // matches. If none matches, nothing is inserted and no error is raised.
            if (string.IsNullOrEmpty(trackingRequest.DatabaseToWorkWith))
            {
                IEnumerable<SapDatabaseModel> sapDatabases = SubscriptionController.GetSubscriptionFromApiKey(headerPacket.ApiKey).SapDatabases;
                foreach (SapDatabaseModel sapDatabaseModel in sapDatabases)
                {
                    if (string.IsNullOrEmpty(trackingRequest.DatabaseToWorkWith))
                    {
                        InternalContactPersonController contactPersonController = new(_dataLayerInstance);
                        // Looks the contact email up in this database; a null result means no
                        // contact was found there.
                        ContactDetails? contactDetails = contactPersonController.GetContactCodeAndBpCardCodeFromEmail(sapDatabaseModel.Database, trackingRequest.ContactEmail);
                        // A BpCode already on the request acts as a filter, so a contact found
                        // under a different card code is skipped and the next database is tried.
                        if (contactDetails != null && (string.IsNullOrEmpty(trackingRequest.BpCode) || contactDetails.CardCode == trackingRequest.BpCode))
                        {
                            trackingRequest.BpCode = contactDetails.CardCode;
                            trackingRequest.ContactCode = contactDetails.ContactCode;
                            trackingRequest.DatabaseToWorkWith = sapDatabaseModel.Database;

                            int activityCode = 0;
                            // The activity gets the resolved card code, database and contact
                            // before it is added, so it is created in the same database as the
                            // tracking row.
                            if (trackingRequest.ActivityTransportObject != null)
                            {
                                trackingRequest.ActivityTransportObject.CardCode = contactDetails.CardCode;
                                trackingRequest.ActivityTransportObject.Database = sapDatabaseModel.Database;
                                trackingRequest.ActivityTransportObject.ContactCode = contactDetails.ContactCode;

                                CompanyInfoAndValidValuesController companyInfoController = new(_dataLayerInstance);
                                // Company info is requested for this one database only, so index 0
                                // is its entry; its attachment path is copied onto every
                                // attachment.
                                CompanyInfoAndValidValuesResponse companyInfo = companyInfoController.Get(headerPacket, new CompanyInfoAndValidValuesRequest(new List<string> { sapDatabaseModel.Database }));
                                if (trackingRequest.ActivityTransportObject.Attachments?.Count > 0)
                                {
                                    foreach (IAttachmentModel? item in trackingRequest.ActivityTransportObject.Attachments)
                                    {
                                        item.Database = sapDatabaseModel.Database;
                                        item.AttachmentPath = companyInfo.CompanyInfoAndValidValueses[0].AttachmentPath;
                                    }
                                }

                                AddActivityController activityController = new(null);
                                // The code of the newly added activity is converted to an int and
                                // stored in U_BOY_ACTIVITY; without an activity object the key
                                // stays 0.
                                activityCode = Convert.ToInt32(activityController.Add(headerPacket, new NewActivityRequest(trackingRequest.ActivityTransportObject)).Code);
                            }

                            AddTracking(headerPacket, trackingRequest, sapDatabaseModel.Database, activityCode);
                        }
                    }
                }
            }
            else
            {
                // With an explicit database, the activity is added as given, without setting its
                // card, contact or attachment fields. BpCode and ContactCode come unchanged from
                // the request.
                int activityCode = 0;
                if (trackingRequest.ActivityTransportObject != null)
                {
                    AddActivityController activityController = new(null);
                    activityCode = Convert.ToInt32(activityController.Add(headerPacket, new NewActivityRequest(trackingRequest.ActivityTransportObject)).Code);
                }

                AddTracking(headerPacket, trackingRequest, trackingRequest.DatabaseToWorkWith, activityCode);
            }
        }

        /// <summary>
        /// Inserts exactly one tracking row and picks the statement by the connection's
        /// FactoryType; any type other than Mssql or SapHana throws ArgumentOutOfRangeException
        /// before anything is written.
        /// </summary>
        private void AddTracking(HeaderPacket headerPacket, ITrackingRequest trackingRequest, string databaseName, int activityKey)
        {
            SapConnectionInformation sapConnectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(headerPacket, databaseName);
            // The same generated value is used for both Code and Name.
            string guid = GetNextGuid();

            switch (sapConnectionInformation.FactoryType)
            {
                case FactoryType.Mssql:
                    SqlBuilder sqlBuilder = _sqlHelper.InitializeSqlBuilder();
                    // The column list is explicit, so the fourteen VALUES entries below must stay
                    // in the same order as these fourteen columns.
                    sqlBuilder.AppendFormat("INSERT INTO [{0}].dbo.[@{1}] (", sapConnectionInformation.Database, "BOY_F3_TRACK");
                    sqlBuilder.AppendFormat(" [Code],");
                    sqlBuilder.AppendFormat(" [Name],");
                    sqlBuilder.AppendFormat(" [U_{0}],", "BOY_USEREMAIL");
                    sqlBuilder.AppendFormat(" [U_{0}],", "BOY_EMAILGUID");
                    sqlBuilder.AppendFormat(" [U_{0}],", "BOY_RECIEVED");
                    sqlBuilder.AppendFormat(" [U_{0}],", "BOY_BPCODE");
                    sqlBuilder.AppendFormat(" [U_{0}],", "BOY_CONTCODE");
                    sqlBuilder.AppendFormat(" [U_{0}],", "BOY_CONTEMAIL");
                    sqlBuilder.AppendFormat(" [U_{0}],", "BOY_SUBJECT");
                    sqlBuilder.AppendFormat(" [U_{0}],", "BOY_BODY");
                    sqlBuilder.AppendFormat(" [U_{0}],", "BOY_LINKEDOJBT");
                    sqlBuilder.AppendFormat(" [U_{0}],", "BOY_LINKEDKEY");
                    sqlBuilder.AppendFormat(" [U_{0}],", "BOY_TRACKEDDATE");
                    sqlBuilder.AppendFormat(" [U_{0}]", "BOY_ACTIVITY");
                    sqlBuilder.AppendFormat(")");
                    sqlBuilder.AppendFormat(" VALUES (");
                    sqlBuilder.AppendFormat(" @Code,");
                    sqlBuilder.AppendFormat(" @Name,");
                    sqlBuilder.AppendFormat(" @UserEmail,");
                    sqlBuilder.AppendFormat(" @EmailGuid,");
                    sqlBuilder.AppendFormat(" @Recieved,");
                    sqlBuilder.AppendFormat(" @BpCode,");
                    sqlBuilder.AppendFormat(" @ContactCode,");
                    sqlBuilder.AppendFormat(" @ContactEmail,");
                    sqlBuilder.AppendFormat(" @Subject,");
                    sqlBuilder.AppendFormat(" @EmailBody,");
                    sqlBuilder.AppendFormat(" @LinkedObjectType,");
                    sqlBuilder.AppendFormat(" @LinkedObjectPrimaryKey,");
                    sqlBuilder.AppendFormat(" @TrackedDate,");
                    sqlBuilder.AppendFormat(" @ActivityKey");
                    sqlBuilder.AppendFormat(" )");

                    DataLayerCommand dataLayerCommandmssql = new(sqlBuilder.ToString());
                    dataLayerCommandmssql.AddParameter("@Code", guid);
                    dataLayerCommandmssql.AddParameter("@Name", guid);
                    // Strings are cut to column limits before binding: 254 for emails, GUID and
                    // linked key, 15 for the card code and 256000 for the body. Subject is passed
                    // at full length.
                    dataLayerCommandmssql.AddParameter("@UserEmail", StringHelper.ShortenString(trackingRequest.UserEmail, 254));
                    dataLayerCommandmssql.AddParameter("@EmailGuid", StringHelper.ShortenString(trackingRequest.EmailGuid, 254));
                    dataLayerCommandmssql.AddParameter("@TrackedDate", trackingRequest.TrackedDate, DateTimeParameterOptions.DateAndTime);
                    dataLayerCommandmssql.AddParameter("@ActivityKey", activityKey);
                    dataLayerCommandmssql.AddParameter("@Recieved", trackingRequest.Recieved, DateTimeParameterOptions.DateAndTime);
                    dataLayerCommandmssql.AddParameter("@BpCode", StringHelper.ShortenString(trackingRequest.BpCode, 15));
                    dataLayerCommandmssql.AddParameter("@ContactCode", trackingRequest.ContactCode);
                    dataLayerCommandmssql.AddParameter("@ContactEmail", StringHelper.ShortenString(trackingRequest.ContactEmail, 254));
                    dataLayerCommandmssql.AddParameter("@Subject", trackingRequest.Subject);
                    dataLayerCommandmssql.AddParameter("@EmailBody", StringHelper.ShortenString(trackingRequest.EmailBody, 256000));
                    // The linked object type is stored as the decimal text of its integer value,
                    // for example 5 becomes "5".
                    dataLayerCommandmssql.AddParameter("@LinkedObjectType", Convert.ToString(Convert.ToInt32(trackingRequest.LinkedObjectType)));
                    dataLayerCommandmssql.AddParameter("@LinkedObjectPrimaryKey", StringHelper.ShortenString(trackingRequest.LinkedObjectPrimaryKey, 254));

                    try
                    {
                        _dataLayerInstance.ExecuteCommand(dataLayerCommandmssql);
                    }
                    catch (Exception ex)
                    {
                        // Wraps any failure with the command text including parameter
                        // declarations, and keeps the original exception as the inner exception.
                        throw new Exception("Error during tracking: SQL Used: " + dataLayerCommandmssql.CommandTextWithParameterDeclaration, ex);
                    }

                    break;

                case FactoryType.SapHana:
                    SqlBuilder sqlBuilderHana = _sqlHelper.InitializeSqlBuilder();
                    // No column list here, so the values rely on the table's own column order;
                    // they follow the same sequence as the Mssql column list.
                    sqlBuilderHana.AppendFormat("INSERT INTO [{0}].dbo.[@{1}] ", sapConnectionInformation.Database, "BOY_F3_TRACK");
                    sqlBuilderHana.AppendFormat(" VALUES (");
                    sqlBuilderHana.AppendFormat(" @Code,");
                    sqlBuilderHana.AppendFormat(" @Name,");
                    sqlBuilderHana.AppendFormat(" @UserEmail,");
                    sqlBuilderHana.AppendFormat(" @EmailGuid,");
                    sqlBuilderHana.AppendFormat(" @Recieved,");
                    sqlBuilderHana.AppendFormat(" @BpCode,");
                    sqlBuilderHana.AppendFormat(" @ContactCode,");
                    sqlBuilderHana.AppendFormat(" @ContactEmail,");
                    sqlBuilderHana.AppendFormat(" @Subject,");
                    sqlBuilderHana.AppendFormat(" @EmailBody,");
                    sqlBuilderHana.AppendFormat(" @LinkedObjectType,");
                    sqlBuilderHana.AppendFormat(" @LinkedObjectPrimaryKey,");
                    sqlBuilderHana.AppendFormat(" @TrackedDate,");
                    sqlBuilderHana.AppendFormat(" @ActivityKey");
                    sqlBuilderHana.AppendFormat(" )");

                    DataLayerCommand dataLayerCommandHana = new(sqlBuilderHana.ToString());
                    dataLayerCommandHana.AddParameter("@Code", guid);
                    dataLayerCommandHana.AddParameter("@Name", guid);
                    dataLayerCommandHana.AddParameter("@UserEmail", StringHelper.ShortenString(trackingRequest.UserEmail, 254));
                    dataLayerCommandHana.AddParameter("@EmailGuid", StringHelper.ShortenString(trackingRequest.EmailGuid, 254));
                    dataLayerCommandHana.AddParameter("@Recieved", trackingRequest.Recieved, DateTimeParameterOptions.DateAndTime);
                    dataLayerCommandHana.AddParameter("@BpCode", StringHelper.ShortenString(trackingRequest.BpCode, 15));
                    dataLayerCommandHana.AddParameter("@ContactCode", trackingRequest.ContactCode);
                    dataLayerCommandHana.AddParameter("@ContactEmail", StringHelper.ShortenString(trackingRequest.ContactEmail, 254));
                    dataLayerCommandHana.AddParameter("@Subject", trackingRequest.Subject);
                    dataLayerCommandHana.AddParameter("@EmailBody", StringHelper.ShortenString(trackingRequest.EmailBody, 256000));
                    dataLayerCommandHana.AddParameter("@LinkedObjectType", Convert.ToString(Convert.ToInt32(trackingRequest.LinkedObjectType)));
                    dataLayerCommandHana.AddParameter("@LinkedObjectPrimaryKey", StringHelper.ShortenString(trackingRequest.LinkedObjectPrimaryKey, 254));
                    dataLayerCommandHana.AddParameter("@TrackedDate", trackingRequest.TrackedDate, DateTimeParameterOptions.DateAndTime);
                    dataLayerCommandHana.AddParameter("@ActivityKey", activityKey);

                    try
                    {
                        _dataLayerInstance.ExecuteCommand(dataLayerCommandHana);
                    }
                    catch (Exception ex)
                    {
                        // This message uses the HANA rendering of the command text instead of the
                        // parameter-declaration form.
                        throw new Exception("Error during tracking: SQL Used: " + dataLayerCommandHana.CommandTextAsHanaSql, ex);
                    }

                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Builds a 30-character code. Base64 of the 16 GUID bytes is 24 characters including "=="
        /// padding, so the loop inserts six random letters A–Z at random positions. Any result
        /// longer than 30 is cut to 30.
        /// </summary>
        private string GetNextGuid()
        {
            string guid = Convert.ToBase64String(System.Guid.NewGuid().ToByteArray());
            while (guid.Length < 30)
            {
                // Each pass seeds a new Random from another Random seeded with the Stopwatch
                // timestamp truncated to int.
                Random rand = new(new Random((int)Stopwatch.GetTimestamp()).Next());
                // floor(26 * r + 65) with r in [0, 1) gives 65 to 90, the letters 'A' to 'Z'.
                // Example: r = 0.5 gives 78, which is 'N'.
                char nextChar = Convert.ToChar(Convert.ToInt32(Math.Floor((26 * rand.NextDouble()) + 65)));
                // The position is drawn from [0, Length), so a letter is never appended after the
                // last character.
                guid = guid.Insert(rand.Next(0, guid.Length), nextChar.ToString(CultureInfo.InvariantCulture));
            }

            if (guid.Length > 30)
            {
                guid = guid.Substring(0, 30);
            }

            return guid;
        }

        /// <summary>
        /// Deletes the linked activity first, if there is one, then the tracking row. The response
        /// reports true whenever no exception escapes.
        /// </summary>
        public UntrackingResponse HandleUntrackingRequest(HeaderPacket headerPacket, IUnTrackingRequest untrackingRequest)
        {
            string database = EscapeIdentifier(untrackingRequest.DatabaseToWorkWith);
            SqlBuilder sqlBuilderGetActivity = _sqlHelper.InitializeSqlBuilder();
            // The inner join with OCLG on ClgCode yields an activity key only when that activity
            // row still exists; the delete step runs only for a positive key.
            sqlBuilderGetActivity.AppendFormat("SELECT T0.U_BOY_ACTIVITY FROM ");
            sqlBuilderGetActivity.AppendFormat("[{0}].dbo.[@{1}] T0 ", database, "BOY_F3_TRACK");
            sqlBuilderGetActivity.AppendFormat("JOIN [{0}].dbo.[OCLG] T1 ON T0.U_BOY_ACTIVITY = T1.ClgCode", database);
            sqlBuilderGetActivity.AppendFormat("WHERE T0.Code = @Code ");

            DataLayerCommand dataLayerCommandGetActivity = new(sqlBuilderGetActivity.ToString());
            dataLayerCommandGetActivity.AddParameter("@Code", untrackingRequest.TrackingCode);
            int activity = _dataLayerInstance.GetValueAsInteger(dataLayerCommandGetActivity);
            if (activity > 0)
            {
                DeleteActivityController activityController = new();
                // The activity delete gets the database name as given, not the bracket-escaped
                // form used in the SQL text.
                activityController.Delete(headerPacket, new DeleteActivityRequest(untrackingRequest.DatabaseToWorkWith, activity));
            }

            SqlBuilder sqlBuilder = _sqlHelper.InitializeSqlBuilder();
            sqlBuilder.AppendFormat("DELETE FROM ");
            sqlBuilder.AppendFormat("[{0}].dbo.[@{1}] ", database, "BOY_F3_TRACK");
            sqlBuilder.AppendFormat("WHERE Code = @Code ");

            DataLayerCommand dataLayerCommand = new(sqlBuilder.ToString());
            dataLayerCommand.AddParameter("@Code", untrackingRequest.TrackingCode);

            // The tracking row is removed by Code once the activity step has returned, whether or
            // not an activity existed.
            _dataLayerInstance.ExecuteCommand(dataLayerCommand);

            UntrackingResponse response = new(true);

            return response;
        }

        /// <summary>
        /// Deletes every tracking row sharing the email GUID in the given database and reports true
        /// once the command completes.
        /// </summary>
        public UntrackAllResponse HandleUntrackAllRequest(IUnTrackAllRequest untrackingAllRequest)
        {
            SqlBuilder sqlBuilder = _sqlHelper.InitializeSqlBuilder();
            sqlBuilder.AppendFormat("DELETE FROM ");
            sqlBuilder.AppendFormat("[{0}].dbo.[@{1}] ", EscapeIdentifier(untrackingAllRequest.DatabaseToWorkWith), "BOY_F3_TRACK");
            sqlBuilder.AppendFormat("WHERE U_BOY_EMAILGUID = @Guid ");

            DataLayerCommand dataLayerCommand = new(sqlBuilder.ToString());
            dataLayerCommand.AddParameter("@Guid", untrackingAllRequest.EmailGuid);

            _dataLayerInstance.ExecuteCommand(dataLayerCommand);

            UntrackAllResponse response = new(true);

            return response;
        }

        /// <summary>
        /// Returns null when no row has the tracking code; otherwise returns the stored body,
        /// capped in length.
        /// </summary>
        public SingleTrackingDataResponse? GetSingleTrackingData(SingleTrackingDataRequest singleTrackingDataRequest)
        {
            SqlBuilder sqlBuilder = _sqlHelper.InitializeSqlBuilder();
            sqlBuilder.AppendFormat("SELECT ");
            sqlBuilder.AppendFormat("T0.U_{0}", "BOY_BODY");
            sqlBuilder.AppendFormat("FROM [{0}].dbo.[@{1}] T0", EscapeIdentifier(singleTrackingDataRequest.DatabaseToWorkWith), "BOY_F3_TRACK");
            sqlBuilder.AppendFormat("WHERE T0.Code = @TrackId");

            DataLayerCommand dataLayerCommand = new(sqlBuilder.ToString());
            dataLayerCommand.AddParameter("@TrackId", singleTrackingDataRequest.TrackingCode);

            using IDataLayerRecord record = _dataLayerInstance.GetRecord(dataLayerCommand);
            if (!record.HasRow)
            {
                return null;
            }

            string body = record.GetValueAsString("U_BOY_BODY");
            // Example: a 70000-character body is returned as its first 65510 characters; shorter
            // bodies are returned whole.
            if (body.Length > 65510)
            {
                body = body.Substring(0, 65510);
            }

            return new SingleTrackingDataResponse(body);
        }
    }
}
