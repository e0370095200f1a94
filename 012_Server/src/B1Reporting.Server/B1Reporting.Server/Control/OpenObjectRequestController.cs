/*
 * Builds a single UNION ALL query that lists one business partner's open sales opportunities,
 * marketing documents, activities and service calls in a company database. It runs the query
 * through the data layer chosen by the API key and maps each row to an OpenObject. GetOpenObjects
 * hands off to GetOpenObjectsFromTsql, which picks the branches from the partner type and the
 * request filter. Each branch comes from a Get...TSql helper, and every helper returns the same
 * eleven columns in the same order, so the union lines up. The @CardCode and @EmailGuid parameters
 * are bound once on the command and shared by all branches; when an email GUID is given, each
 * branch also looks up whether that email is already linked to the object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using B1Outlook.Shared.Model.Request.Objects;
using B1Outlook.Shared.Model.Response.Objects;
using B1Connector.Shared.Control;
using B1Connector.Interface.Model;
using Elderix.Utilities;
using SBO.DataAccess;

namespace B1Outlook.Server.Control
{
    internal class OpenObjectRequestController
    {
        /// <summary>
        /// Wraps the rows found for the request in a response that also echoes the request's
        /// Database and CardCode; the list arrives already sorted by PrimaryKey.
        /// </summary>
        public static OpenObjectResponse GetOpenObjects(string apikey, OpenObjectRequest openObjectRequest)
        {
            List<OpenObject> databaseObjects = GetOpenObjectsFromTsql(apikey, openObjectRequest);

            return new OpenObjectResponse(openObjectRequest.Database, openObjectRequest.CardCode, databaseObjects);
        }

        static List<OpenObject> GetOpenObjectsFromTsql(string apikey, OpenObjectRequest openObjectRequest)
        {
            OpenObjectRequestFilter filter = openObjectRequest.Filter;

            FactoryType ft = DatabaseFactoryController.GetFactoryType(apikey);

            var openObjects = new List<OpenObject>();

            var sqlBuilder = new SqlBuilder();

            // Dirty reads are requested only on SQL Server; other factory types run the SELECT at
            // their default isolation level.
            if (ft == FactoryType.SqlServer)
            {
                sqlBuilder.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            }
            
            // Seed row that opens the UNION ALL chain. It fixes the column names and order that
            // every branch must follow, and it keeps the statement valid when no filter flag is
            // set.
            sqlBuilder.AppendFormat("SELECT NULL AS EmailTracked, -999 AS ObjType, 0 AS PrimaryKey, 0 AS Number, NULL AS Date, NULL AS DueDate, 0.0 AS Amount, NULL AS Currency, NULL AS Description, NULL AS Responsible, NULL AS Status");

            // The partner type decides which flags are honoured: leads use SalesOpportunities,
            // ArQuotations, ArOrders and Activities; customers add ArInvoices and ServiceCalls;
            // suppliers use ApQuotations, ApOrders, ApInvoices and Activities. A flag outside its
            // type's set, such as ArInvoices on a lead, is ignored.
            switch (openObjectRequest.Type)
            {
                case BusinessPartnerType.Lead:

                    if (filter.SalesOpportunities)
                    {
                        sqlBuilder.AppendFormat("UNION ALL " + GetSalesOpportunityTSql(openObjectRequest.Database, openObjectRequest.EmailGuid));
                    }

                    if (filter.ArQuotations)
                    {
                        sqlBuilder.AppendFormat("UNION ALL " + GetDocumentTSql(openObjectRequest.Database, "OQUT", openObjectRequest.EmailGuid));
                    }

                    if (filter.ArOrders)
                    {
                        sqlBuilder.AppendFormat("UNION ALL " + GetDocumentTSql(openObjectRequest.Database, "ORDR", openObjectRequest.EmailGuid));
                    }

                    if (filter.Activities)
                    {
                        sqlBuilder.AppendFormat("UNION ALL " + GetActivityTSql(openObjectRequest.Database, openObjectRequest.EmailGuid));
                    }

                    break;
                case BusinessPartnerType.Customer:

                    if (filter.SalesOpportunities)
                    {
                        sqlBuilder.AppendFormat("UNION ALL " + GetSalesOpportunityTSql(openObjectRequest.Database, openObjectRequest.EmailGuid));
                    }

                    if (filter.ArQuotations)
                    {
                        sqlBuilder.AppendFormat("UNION ALL " + GetDocumentTSql(openObjectRequest.Database, "OQUT", openObjectRequest.EmailGuid));
                    }

                    if (filter.ArOrders)
                    {
                        sqlBuilder.AppendFormat("UNION ALL " + GetDocumentTSql(openObjectRequest.Database, "ORDR", openObjectRequest.EmailGuid));
                    }

                    if (filter.ArInvoices)
                    {
                        sqlBuilder.AppendFormat("UNION ALL " + GetDocumentTSql(openObjectRequest.Database, "OINV", openObjectRequest.EmailGuid));
                    }

                    if (filter.Activities)
                    {
                        sqlBuilder.AppendFormat("UNION ALL " + GetActivityTSql(openObjectRequest.Database, openObjectRequest.EmailGuid));
                    }
                    
                    if (filter.ServiceCalls)
                    {
                        sqlBuilder.AppendFormat("UNION ALL " + GetServiceCallTSql(openObjectRequest.Database, openObjectRequest.EmailGuid));
                    }

                    break;
                case BusinessPartnerType.Supplier:

                    if (filter.ApQuotations)
                    {
                        sqlBuilder.AppendFormat("UNION ALL " + GetDocumentTSql(openObjectRequest.Database, "OPQT", openObjectRequest.EmailGuid));
                    }

                    if (filter.ApOrders)
                    {
                        sqlBuilder.AppendFormat("UNION ALL " + GetDocumentTSql(openObjectRequest.Database, "OPOR", openObjectRequest.EmailGuid));
                    }

                    if (filter.ApInvoices)
                    {
                        sqlBuilder.AppendFormat("UNION ALL " + GetDocumentTSql(openObjectRequest.Database, "OPCH", openObjectRequest.EmailGuid));
                    }

                    if (filter.Activities)
                    {
                        sqlBuilder.AppendFormat("UNION ALL " + GetActivityTSql(openObjectRequest.Database, openObjectRequest.EmailGuid));
                    }

                    break;
                default:
                    // Any other partner type throws before the data layer is fetched or any SQL
                    // runs.
                    throw new ArgumentOutOfRangeException();
            }
            
            var dl = DatabaseFactoryController.GetDataLayer(apikey);

            var cmd = new DataLayerCommand(sqlBuilder.ToString());
            // Both parameters are bound on every call. @CardCode is referenced by every branch,
            // while @EmailGuid appears only in branches built with a non-empty email GUID.
            cmd.AddParameter("@CardCode", openObjectRequest.CardCode);
            cmd.AddParameter("@EmailGuid", openObjectRequest.EmailGuid);

            using (IDataLayerReader reader = dl.GetRecords(cmd))
            {
                foreach (IDataLayerReaderRow row in reader.Rows)
                {
                    var objectType = (ObjectType)row.GetValueAsInteger("ObjType");

                    // Rows whose ObjType casts to ObjectType.Unknown are left out of the result.
                    if (objectType == ObjectType.Unknown) continue;

                    int primaryKey = row.GetValueAsInteger("PrimaryKey");
                    int number = row.GetValueAsInteger("Number");
                    DateTime date = row.GetValueAsDateTime("Date");
                    DateTime dueDate = row.GetValueAsDateTime("DueDate");
                    double amount = row.GetValueAsDouble("Amount");
                    string currency = row.GetValueAsString("Currency");
                    string description = row.GetValueAsString("Description");
                    string responsible = row.GetValueAsString("Responsible");
                    string status = row.GetValueAsString("Status");
                    string tracked = row.GetValueAsString("EmailTracked");
                    
                    openObjects.Add(new OpenObject(objectType, primaryKey, number, date, dueDate, amount, currency, description, responsible, status, tracked));
                }
            }

            // Rows from all branches are sorted by PrimaryKey alone, so keys of different object
            // kinds interleave. For example, an order with DocEntry 12 lands between an activity
            // with ClgCode 10 and an opportunity with OpprId 15. OrderBy is stable, so equal keys
            // keep reader order.
            return openObjects.OrderBy(x => x.PrimaryKey).ToList();
        }

        static string GetSalesOpportunityTSql(string database, string emailGuid)
        {
            // Doubling ']' lets the name sit inside [ ] as a quoted identifier, so A]B becomes
            // [A]]B]; a null name passes through unchanged.
            database = database == null ? null : database.Replace("]", "]]");
            string emailGuidSql;
            if (!string.IsNullOrEmpty(emailGuid))
            {
                // EmailTracked is the highest Code in the tracking table whose email GUID column
                // equals @EmailGuid and whose linked type and key columns match this opportunity.
                // The type is compared as the text '97' and the key as OpprId cast to
                // NVARCHAR(254). The value is NULL when no link exists.
                emailGuidSql = string.Format("(SELECT MAX(TS0.Code) FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.U_{2} = @EmailGuid AND TS0.U_{3} = '97' AND TS0.U_{4} = CAST(T0.OpprId AS NVARCHAR(254))) AS EmailTracked,", database, "BOY_F3_TRACK", "BOY_EMAILGUID", "BOY_LINKEDOJBT", "BOY_LINKEDKEY");
            }
            else
            {
                // Without a GUID every row reports 0, and @EmailGuid is left out of the SQL.
                emailGuidSql = string.Format("0 AS EmailTracked,");
            }

            // Status joins the current step's description with the close percentage truncated to
            // an integer, so 'Proposal' and 40.5 give 'Proposal (40%)'. The same escaped database
            // name fills every {0}.
            return string.Format("SELECT " + emailGuidSql + " 97 AS ObjType, T0.OpprId AS PrimaryKey, T0.OpprId AS Number, T0.OpenDate AS Date, T0.PredDate AS DueDate, T0.MaxSumLoc AS Amount, null AS Currency, T0.Name AS Description, T1.SlpName AS Responsible, (SELECT TS0.Descript FROM [{0}].dbo.OOST TS0 WHERE TS0.Num = T0.StepLast)+' ('+CAST(CAST(CloPrcnt AS INTEGER) AS NVARCHAR(30))+'%)' AS Status FROM [{0}].dbo.OOPR T0 JOIN [{0}].dbo.OSLP T1 ON T0.SlpCode = T1.SlpCode WHERE CardCode = @CardCode AND T0.Status = 'O'", database);
        }

        /// <summary>
        /// Shared fragment for open marketing documents. The table argument is one of the fixed
        /// names chosen in GetOpenObjectsFromTsql and is placed straight after dbo. ObjType comes
        /// from the document row itself, and the tracking match uses that same value.
        /// </summary>
        static string GetDocumentTSql(string database, string table, string emailGuid)
        {
            database = database == null ? null : database.Replace("]", "]]");
            string emailGuidSql;
            if(!string.IsNullOrEmpty(emailGuid))
            {
                emailGuidSql = string.Format("(SELECT MAX(TS0.Code) FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.U_{2} = @EmailGuid AND TS0.U_{3} = CAST(T0.ObjType AS NVARCHAR(254)) AND TS0.U_{4} = CAST(T0.DocEntry AS NVARCHAR(254))) AS EmailTracked,", database, "BOY_F3_TRACK", "BOY_EMAILGUID", "BOY_LINKEDOJBT", "BOY_LINKEDKEY");
            }else
            {
                emailGuidSql = string.Format("0 AS EmailTracked,");
            }

            // Amount prefers the foreign-currency total: DocTotalFC 500 gives 500, while
            // DocTotalFC 0 with DocTotal 1200 gives 1200. Description carries NumAtCard, and
            // Status is an empty string for every document.
            return string.Format("SELECT " + emailGuidSql + " T0.ObjType AS ObjType, T0.DocEntry AS PrimaryKey, T0.DocNum AS Number, T0.DocDate AS Date, T0.DocDueDate AS DueDate, CASE WHEN T0.DocTotalFC <> 0 THEN T0.DocTotalFC ELSE T0.DocTotal END AS Amount, T0.DocCur AS Currency, T0.NumAtCard AS Description, T1.SlpName AS Responsible, '' AS Status FROM [{0}].dbo.{1} T0 JOIN [{0}].dbo.OSLP T1 ON T0.SlpCode = T1.SlpCode WHERE CardCode = @CardCode AND T0.DocStatus = 'O'", database, table);
        }

        static string GetActivityTSql(string database, string emailGuid)
        {
            database = database == null ? null : database.Replace("]", "]]");
            string emailGuidSql;
            if (!string.IsNullOrEmpty(emailGuid))
            {
                emailGuidSql = string.Format("(SELECT MAX(TS0.Code) FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.U_{2} = @EmailGuid AND TS0.U_{3} = '33' AND TS0.U_{4} = CAST(T0.ClgCode AS NVARCHAR(254))) AS EmailTracked,", database, "BOY_F3_TRACK", "BOY_EMAILGUID", "BOY_LINKEDOJBT", "BOY_LINKEDKEY");
            }
            else
            {
                emailGuidSql = string.Format("0 AS EmailTracked,");
            }

            // Responsible is the attending user's name, or the employee's first and last name when
            // AttendUser is NULL. Status packs Action, the contact type name and the subject name
            // with the |BOY_SPLITTER| token between them. Each NULL part becomes '' so it does not
            // blank the rest: Action 'C', no type and subject 'Demo' give
            // C|BOY_SPLITTER||BOY_SPLITTER|Demo.
            return string.Format("SELECT " + emailGuidSql + " 33 AS ObjType, T0.ClgCode AS PrimaryKey, T0.ClgCode AS Number, T0.Recontact AS Date, T0.endDate AS DueDate, null AS Amount, null AS Currency, T0.Details AS Description,CASE WHEN T0.AttendUser IS NULL THEN T2.firstName+' '+T2.lastName ELSE T1.U_NAME END AS Responsible, ISNULL(T0.Action,'')+'{1}'+ISNULL(T3.Name,'')+'{1}'+ISNULL(T4.Name,'') AS Status FROM [{0}].dbo.OCLG T0 LEFT JOIN [{0}].dbo.OUSR T1 ON T0.AttendUser = T1.INTERNAL_K LEFT JOIN [{0}].dbo.OHEM T2 ON T0.AttendEmpl = T2.empID LEFT JOIN [{0}].dbo.OCLT T3 ON T0.CntctType = T3.Code LEFT JOIN [{0}].dbo.OCLS T4 ON T0.CntctSbjct = T4.Code  WHERE CardCode = @CardCode AND T0.Closed <> 'Y'", database, "|BOY_SPLITTER|");
        }

        static string GetServiceCallTSql(string database, string emailGuid)
        {
            database = database == null ? null : database.Replace("]", "]]");
            string emailGuidSql;
            if (!string.IsNullOrEmpty(emailGuid))
            {
                emailGuidSql = string.Format("(SELECT MAX(TS0.Code) FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.U_{2} = @EmailGuid AND TS0.U_{3} = CAST(T0.objType AS NVARCHAR(254)) AND TS0.U_{4} = CAST(T0.callID AS NVARCHAR(254))) AS EmailTracked,", database, "BOY_F3_TRACK", "BOY_EMAILGUID", "BOY_LINKEDOJBT", "BOY_LINKEDKEY");
            }
            else
            {
                emailGuidSql = string.Format("0 AS EmailTracked,");
            }

            // When isQueue is 'Y', Responsible is the queue manager's user name, reached through
            // OQUE and a second OUSR alias; otherwise it is the assignee's name. Status holds the
            // call's priority.
            return string.Format("SELECT " + emailGuidSql + " T0.objType AS ObjType, T0.callID AS PrimaryKey, T0.DocNum AS Number, T0.createDate AS Date, null AS DueDate, null AS Amount, null AS Currency, T0.subject AS Description, CASE WHEN T0.isQueue = 'Y' THEN T3.U_NAME ELSE T1.U_NAME END AS Responsible, T0.priority AS Status FROM [{0}].dbo.OSCL T0 LEFT JOIN [{0}].dbo.OUSR T1 ON T0.assignee = T1.INTERNAL_K LEFT JOIN [{0}].dbo.OQUE T2 ON T0.Queue = T2.queueID LEFT JOIN [{0}].dbo.OUSR T3 ON T2.manager = T3.INTERNAL_K WHERE T0.customer = @CardCode AND T0.status <> -1", database);
        }
    }
}
