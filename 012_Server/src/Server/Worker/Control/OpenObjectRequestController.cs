/*
 * Builds and runs one UNION ALL SQL query listing the open records linked to a business partner,
 * then maps the rows to OpenObject values sorted by primary key. GetOpenObjects is the entry
 * point. GetOpenObjectsFromTsql chooses which per-table SELECT fragments to append, based on the
 * partner type and the request's filter flags. The four Get...TSql helpers each produce one
 * fragment with the same eleven column aliases in the same order. Every fragment filters on the
 * @CardCode parameter, and the bracket-escaped database name is spliced into each one as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elderix.Utilities;
using Common.Model;
using SBO.DataAccess;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;

namespace ServerComponent.Worker.Control
{
    internal class OpenObjectRequestController
    {
        /// <summary>
        /// Wraps the queried list with the request's Database and CardCode. The list is empty when
        /// no filter flag valid for the partner type is set.
        /// </summary>
        public static OpenObjectResponse GetOpenObjects(string apikey, OpenObjectRequest openObjectRequest)
        {
            var openObjects = GetOpenObjectsFromTsql(apikey, openObjectRequest);
            return new OpenObjectResponse(openObjectRequest.Database, openObjectRequest.CardCode, openObjects);
        }

        /// <summary>
        /// The apikey selects both the factory type and the data layer that runs the query. A
        /// partner type other than Lead, Customer or Supplier throws ArgumentOutOfRangeException
        /// before any query runs.
        /// </summary>
        private static List<OpenObject> GetOpenObjectsFromTsql(string apikey, OpenObjectRequest openObjectRequest)
        {
            var filter = openObjectRequest.Filter;
            var factoryType = DatabaseFactoryController.GetFactoryType(apikey);
            var openObjects = new List<OpenObject>();

            var builder = new SqlBuilder();
            // Only the Hana factory type gets the isolation-level statement ahead of the SELECT.
            if (factoryType == FactoryType.Hana)
            {
                builder.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            }

            // This placeholder head row, typed with ObjType -999, lets each optional fragment be
            // appended with a leading UNION ALL. It also keeps the query valid when no filter flag
            // is set. Its aliases name the result columns, since a UNION takes its column names
            // from its first SELECT.
            builder.AppendFormat(@"SELECT NULL AS EmailTracked, -999 AS ObjType, 0 AS PrimaryKey, 0 AS Number, NULL AS Date, NULL AS DueDate, 0.0 AS Amount, NULL AS Currency, NULL AS Description, NULL AS Responsible, NULL AS Status");

            // Lead allows SalesOpportunities, ArQuotations, ArOrders and Activities. Customer adds
            // ArInvoices and ServiceCalls to that list. Supplier allows ApQuotations, ApOrders,
            // ApInvoices and Activities. A flag outside its type's list is ignored.
            switch (openObjectRequest.Type)
            {
                case BusinessPartnerType.Lead:
                    if (filter.SalesOpportunities)
                    {
                        builder.AppendFormat(@"UNION ALL " + GetSalesOpportunityTSql(openObjectRequest.Database, openObjectRequest.EmailGuid));
                    }

                    if (filter.ArQuotations)
                    {
                        // GetDocumentTSql inserts the table name given here into its FROM clause,
                        // so each document flag pulls rows from exactly one table.
                        builder.AppendFormat(@"UNION ALL " + GetDocumentTSql(openObjectRequest.Database, "OQUT", openObjectRequest.EmailGuid));
                    }

                    if (filter.ArOrders)
                    {
                        builder.AppendFormat(@"UNION ALL " + GetDocumentTSql(openObjectRequest.Database, "ORDR", openObjectRequest.EmailGuid));
                    }

                    if (filter.Activities)
                    {
                        builder.AppendFormat(@"UNION ALL " + GetActivityTSql(openObjectRequest.Database, openObjectRequest.EmailGuid));
                    }
                    break;
                case BusinessPartnerType.Customer:
                    if (filter.SalesOpportunities)
                    {
                        builder.AppendFormat(@"UNION ALL " + GetSalesOpportunityTSql(openObjectRequest.Database, openObjectRequest.EmailGuid));
                    }

                    if (filter.ArQuotations)
                    {
                        builder.AppendFormat(@"UNION ALL " + GetDocumentTSql(openObjectRequest.Database, "OQUT", openObjectRequest.EmailGuid));
                    }

                    if (filter.ArOrders)
                    {
                        builder.AppendFormat(@"UNION ALL " + GetDocumentTSql(openObjectRequest.Database, "ORDR", openObjectRequest.EmailGuid));
                    }

                    if (filter.ArInvoices)
                    {
                        builder.AppendFormat(@"UNION ALL " + GetDocumentTSql(openObjectRequest.Database, "OINV", openObjectRequest.EmailGuid));
                    }

                    if (filter.Activities)
                    {
                        builder.AppendFormat(@"UNION ALL " + GetActivityTSql(openObjectRequest.Database, openObjectRequest.EmailGuid));
                    }

                    if (filter.ServiceCalls)
                    {
                        builder.AppendFormat(@"UNION ALL " + GetServiceCallTSql(openObjectRequest.Database, openObjectRequest.EmailGuid));
                    }
                    break;
                case BusinessPartnerType.Supplier:
                    if (filter.ApQuotations)
                    {
                        // The supplier branch uses the same document helper, with the three
                        // purchasing tables in place of the sales ones.
                        builder.AppendFormat(@"UNION ALL " + GetDocumentTSql(openObjectRequest.Database, "OPQT", openObjectRequest.EmailGuid));
                    }

                    if (filter.ApOrders)
                    {
                        builder.AppendFormat(@"UNION ALL " + GetDocumentTSql(openObjectRequest.Database, "OPOR", openObjectRequest.EmailGuid));
                    }

                    if (filter.ApInvoices)
                    {
                        builder.AppendFormat(@"UNION ALL " + GetDocumentTSql(openObjectRequest.Database, "OPCH", openObjectRequest.EmailGuid));
                    }

                    if (filter.Activities)
                    {
                        builder.AppendFormat(@"UNION ALL " + GetActivityTSql(openObjectRequest.Database, openObjectRequest.EmailGuid));
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();

            }

            var dataLayer = DatabaseFactoryController.GetDataLayer(apikey);
            var command = new DataLayerCommand(builder.ToString());
            // Both parameters are always added, even when no fragment references @EmailGuid
            // because no GUID was given.
            command.AddParameter("@CardCode", openObjectRequest.CardCode);
            command.AddParameter("@EmailGuid", openObjectRequest.EmailGuid);
            using (var reader = dataLayer.GetRecords(command))
            {
                foreach (var row in reader.Rows)
                {
                    // Rows of type ObjectType.Default are left out of the result. ObjType must be
                    // readable as an integer on every row.
                    var objectType = (ObjectType)row.GetValueAsInteger("ObjType");

                    if (objectType == ObjectType.Default)
                    {
                        continue;
                    }

                    var primaryKey = row.GetValueAsInteger("PrimaryKey");
                    var number = row.GetValueAsInteger("Number");
                    var date = row.GetValueAsDateTime("Date");
                    var dueDate = row.GetValueAsDateTime("DueDate");
                    var amount = row.GetValueAsDouble("Amount");
                    var currency = row.GetValueAsString("Currency");
                    var description = row.GetValueAsString("Description");
                    var responsible = row.GetValueAsString("Responsible");
                    var status = row.GetValueAsString("Status");
                    // EmailTracked holds the highest matching tracking Code when a GUID was given,
                    // or the literal 0 otherwise, read as a string.
                    var emailTracked = row.GetValueAsString("EmailTracked");
                    openObjects.Add(new OpenObject(objectType, primaryKey, number, date, dueDate, amount, currency, description, responsible, status, emailTracked));
                }
            }

            // OrderBy is stable, so rows of different types that share a PrimaryKey keep the order
            // in which the reader returned them.
            return openObjects.OrderBy(x => x.PrimaryKey).ToList();
        }

        /// <summary>
        /// Doubles each ']' so the name can sit inside [ ] brackets, for example "Sales]Db" becomes
        /// "Sales]]Db". A null name stays null.
        /// </summary>
        private static string EscapeIdentifier(string identifier)
        {
            return identifier == null ? null : identifier.Replace("]", "]]");
        }

        /// <summary>
        /// Produces one SELECT over OOPR joined to OSLP, covering the partner's rows whose Status
        /// is 'O', typed 97. Status combines the OOST description of the last step with CloPrcnt
        /// cast to an integer, shown in parentheses followed by a percent sign.
        /// </summary>
        private static string GetSalesOpportunityTSql(string database, string emailGuid)
        {
            database = EscapeIdentifier(database);
            string emailTracked;
            // With a GUID, EmailTracked is a correlated subquery that takes MAX(Code) from the
            // tracking table where the stored GUID equals @EmailGuid and the linked type and key
            // equal this row's type and key cast to text. Without a GUID it is the constant 0 and
            // @EmailGuid goes unused. The other three helpers follow the same pattern.
            if (!string.IsNullOrEmpty(emailGuid))
            {
                emailTracked = string.Format("(SELECT MAX(TS0.Code) FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.U_{2} = @EmailGuid AND TS0.U_{3} = '97' AND TS0.U_{4} = CAST(T0.OpprId AS NVARCHAR(254))) AS EmailTracked,", database, "BOY_F3_TRACK", "BOY_EMAILGUID", "BOY_LINKEDOJBT", "BOY_LINKEDKEY");
            }
            else
            {
                emailTracked = string.Format("0 AS EmailTracked,");
            }
            return string.Format(@"SELECT " + emailTracked + " 97 AS ObjType, T0.OpprId AS PrimaryKey, T0.OpprId AS Number, T0.OpenDate AS Date, T0.PredDate AS DueDate, T0.MaxSumLoc AS Amount, null AS Currency, T0.Name AS Description, T1.SlpName AS Responsible, (SELECT TS0.Descript FROM [{0}].dbo.OOST TS0 WHERE TS0.Num = T0.StepLast)+' ('+CAST(CAST(CloPrcnt AS INTEGER) AS NVARCHAR(30))+'%)' AS Status FROM [{0}].dbo.OOPR T0 JOIN [{0}].dbo.OSLP T1 ON T0.SlpCode = T1.SlpCode WHERE CardCode = @CardCode AND T0.Status = 'O'", database);
        }

        /// <summary>
        /// The table argument goes into the FROM clause as given; the callers in this class pass
        /// only fixed table names.
        /// </summary>
        private static string GetDocumentTSql(string database, string table, string emailGuid)
        {
            database = EscapeIdentifier(database);
            string emailTracked;
            if (!string.IsNullOrEmpty(emailGuid))
            {
                emailTracked = string.Format("(SELECT MAX(TS0.Code) FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.U_{2} = @EmailGuid AND TS0.U_{3} = CAST(T0.ObjType AS NVARCHAR(254)) AND TS0.U_{4} = CAST(T0.DocEntry AS NVARCHAR(254))) AS EmailTracked,", database, "BOY_F3_TRACK", "BOY_EMAILGUID", "BOY_LINKEDOJBT", "BOY_LINKEDKEY");
            }
            else
            {
                emailTracked = string.Format("0 AS EmailTracked,");
            }
            


            // Amount uses the foreign-currency total when it is nonzero and the local total
            // otherwise, so DocTotalFC 0 with DocTotal 250 yields 250. Only documents with
            // DocStatus 'O' are returned, and Status is always empty text.
            return string.Format(@"SELECT " + emailTracked + " T0.ObjType AS ObjType, T0.DocEntry AS PrimaryKey, T0.DocNum AS Number, T0.DocDate AS Date, T0.DocDueDate AS DueDate, CASE WHEN T0.DocTotalFC <> 0 THEN T0.DocTotalFC ELSE T0.DocTotal END AS Amount, T0.DocCur AS Currency, T0.NumAtCard AS Description, T1.SlpName AS Responsible, '' AS Status FROM [{0}].dbo.{1} T0 JOIN [{0}].dbo.OSLP T1 ON T0.SlpCode = T1.SlpCode WHERE CardCode = @CardCode AND T0.DocStatus = 'O'", database, table);
        }

        /// <summary>
        /// Selects activities from OCLG that are not closed, typed 33. Responsible is the OUSR user
        /// name when AttendUser is set, and otherwise the employee's first and last name joined by
        /// a space.
        /// </summary>
        private static string GetActivityTSql(string database, string emailGuid)
        {
            database = EscapeIdentifier(database);
            string emailTracked;
            if (!string.IsNullOrEmpty(emailGuid))
            {
                emailTracked = string.Format("(SELECT MAX(TS0.Code) FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.U_{2} = @EmailGuid AND TS0.U_{3} = '33' AND TS0.U_{4} = CAST(T0.ClgCode AS NVARCHAR(254))) AS EmailTracked,", database, "BOY_F3_TRACK", "BOY_EMAILGUID", "BOY_LINKEDOJBT", "BOY_LINKEDKEY");
            }
            else
            {
                emailTracked = string.Format("0 AS EmailTracked,");
            }

            // Status joins Action, the contact type name and the subject name with the splitter
            // text passed as {1}, replacing each null with an empty string. The result therefore
            // always has three parts, so an activity with no subject ends with the splitter and
            // nothing after it.
            return string.Format(@"SELECT " + emailTracked + " 33 AS ObjType, T0.ClgCode AS PrimaryKey, T0.ClgCode AS Number, T0.Recontact AS Date, T0.endDate AS DueDate, null AS Amount, null AS Currency, T0.Details AS Description,CASE WHEN T0.AttendUser IS NULL THEN T2.firstName+' '+T2.lastName ELSE T1.U_NAME END AS Responsible, ISNULL(T0.Action,'')+'{1}'+ISNULL(T3.Name,'')+'{1}'+ISNULL(T4.Name,'') AS Status FROM [{0}].dbo.OCLG T0 LEFT JOIN [{0}].dbo.OUSR T1 ON T0.AttendUser = T1.INTERNAL_K LEFT JOIN [{0}].dbo.OHEM T2 ON T0.AttendEmpl = T2.empID LEFT JOIN [{0}].dbo.OCLT T3 ON T0.CntctType = T3.Code LEFT JOIN [{0}].dbo.OCLS T4 ON T0.CntctSbjct = T4.Code  WHERE CardCode = @CardCode AND T0.Closed <> 'Y'", database, "|BOY_SPLITTER|");
        }

        /// <summary>
        /// Selects service calls from OSCL whose status is not -1, matched on the customer column
        /// instead of CardCode. Responsible is the queue manager's user name when isQueue is 'Y',
        /// otherwise the assignee's. Status carries the priority, and DueDate, Amount and Currency
        /// are null.
        /// </summary>
        private static string GetServiceCallTSql(string database, string emailGuid)
        {
            database = EscapeIdentifier(database);
            string emailTracked;
            if (!string.IsNullOrEmpty(emailGuid))
            {
                emailTracked = string.Format("(SELECT MAX(TS0.Code) FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.U_{2} = @EmailGuid AND TS0.U_{3} = CAST(T0.objType AS NVARCHAR(254)) AND TS0.U_{4} = CAST(T0.callID AS NVARCHAR(254))) AS EmailTracked,", database, "BOY_F3_TRACK", "BOY_EMAILGUID", "BOY_LINKEDOJBT", "BOY_LINKEDKEY");
            }
            else
            {
                emailTracked = string.Format("0 AS EmailTracked,");
            }

            return string.Format(@"SELECT " + emailTracked + " T0.objType AS ObjType, T0.callID AS PrimaryKey, T0.DocNum AS Number, T0.createDate AS Date, null AS DueDate, null AS Amount, null AS Currency, T0.subject AS Description, CASE WHEN T0.isQueue = 'Y' THEN T3.U_NAME ELSE T1.U_NAME END AS Responsible, T0.priority AS Status FROM [{0}].dbo.OSCL T0 LEFT JOIN [{0}].dbo.OUSR T1 ON T0.assignee = T1.INTERNAL_K LEFT JOIN [{0}].dbo.OQUE T2 ON T0.Queue = T2.queueID LEFT JOIN [{0}].dbo.OUSR T3 ON T2.manager = T3.INTERNAL_K WHERE T0.customer = @CardCode AND T0.status <> -1", database);
        }
    }
}
