/*
 * Builds one UNION ALL query that lists the open items of a business partner across several object
 * kinds, runs it, and maps the rows into OpenObject values sorted by PrimaryKey. The partner type
 * in the request picks which object kinds are allowed, and the request filter switches each kind
 * on or off. Four private builders each return one SELECT fragment with the same eleven columns in
 * the same order. When the request carries an email GUID, each fragment also reports whether that
 * email is already linked to the row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using SBO.DataAccess;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
	public class OpenObjectController : IDataGetController<OpenObjectRequest, OpenObjectResponse>
	{
		private readonly IDataLayerInstance _dataLayerInstance;
		private readonly SqlHelper _sqlHelper;

		/// <summary>
		/// The SqlHelper is created from the same data layer instance that GetOpenObjectsFromTsql
		/// later queries, so statements are started and run against one source.
		/// </summary>
		public OpenObjectController(IDataLayerInstance dataLayerInstance)
		{
			_dataLayerInstance = dataLayerInstance;
			_sqlHelper = new SqlHelper(dataLayerInstance);
		}

		public OpenObjectResponse Get(HeaderPacket header, OpenObjectRequest request)
		{
			// The header is not used; the response echoes the requested database and CardCode next
			// to the list that was found.
			return new OpenObjectResponse(request.DatabaseToWorkWith, request.CardCode, GetOpenObjectsFromTsql(request));
		}

		private List<OpenObject> GetOpenObjectsFromTsql(OpenObjectRequest request)
		{
			OpenObjectRequestFilter filters = request.Filter;
			List<OpenObject> openObjects = new List<OpenObject>();

			SqlBuilder sqlBuilder = _sqlHelper.InitializeSqlBuilder();
			// This placeholder row gives every later "UNION ALL" fragment a SELECT to attach to,
			// so the query stays valid even when no filter is set. Its ObjType of -999 lets the
			// reading loop drop it. Every fragment must return these eleven columns in this order,
			// so adding a column means changing all five SELECTs.
			sqlBuilder.AppendFormat(
				"SELECT NULL AS EmailTracked, -999 AS ObjType, 0 AS PrimaryKey, 0 AS Number, NULL AS Date, NULL AS DueDate, 0.0 AS Amount, NULL AS Currency, NULL AS Description, NULL AS Responsible, NULL AS Status");

			// Each partner type allows only some object kinds. For example, a Vendor request with
			// ArInvoices set adds nothing for that flag, because only the Customer branch reads
			// it.
			switch (request.Type)
			{
				case BusinessPartnerType.LeadOrProspect:
					if (filters.SalesOpportunities)
					{
						sqlBuilder.AppendFormat("UNION ALL " + GetSalesOpportunityTSql(request.DatabaseToWorkWith, request.EmailGuid));
					}
					if (filters.ArQuotations)
					{
						sqlBuilder.AppendFormat("UNION ALL " + GetDocumentTSql(request.DatabaseToWorkWith, "OQUT", request.EmailGuid));
					}
					if (filters.ArOrders)
					{
						sqlBuilder.AppendFormat("UNION ALL " + GetDocumentTSql(request.DatabaseToWorkWith, "ORDR", request.EmailGuid));
					}
					if (filters.Activities)
					{
						sqlBuilder.AppendFormat("UNION ALL " + GetActivityTSql(request.DatabaseToWorkWith, request.EmailGuid));
					}
					break;

				case BusinessPartnerType.Customer:
					if (filters.SalesOpportunities)
					{
						sqlBuilder.AppendFormat("UNION ALL " + GetSalesOpportunityTSql(request.DatabaseToWorkWith, request.EmailGuid));
					}
					if (filters.ArQuotations)
					{
						sqlBuilder.AppendFormat("UNION ALL " + GetDocumentTSql(request.DatabaseToWorkWith, "OQUT", request.EmailGuid));
					}
					if (filters.ArOrders)
					{
						sqlBuilder.AppendFormat("UNION ALL " + GetDocumentTSql(request.DatabaseToWorkWith, "ORDR", request.EmailGuid));
					}
					if (filters.ArInvoices)
					{
						sqlBuilder.AppendFormat("UNION ALL " + GetDocumentTSql(request.DatabaseToWorkWith, "OINV", request.EmailGuid));
					}
					if (filters.Activities)
					{
						sqlBuilder.AppendFormat("UNION ALL " + GetActivityTSql(request.DatabaseToWorkWith, request.EmailGuid));
					}
					if (filters.ServiceCalls)
					{
						sqlBuilder.AppendFormat("UNION ALL " + GetServiceCallTSql(request.DatabaseToWorkWith, request.EmailGuid));
					}
					break;

				case BusinessPartnerType.Vendor:
					if (filters.ApQuotations)
					{
						sqlBuilder.AppendFormat("UNION ALL " + GetDocumentTSql(request.DatabaseToWorkWith, "OPQT", request.EmailGuid));
					}
					if (filters.ApOrders)
					{
						sqlBuilder.AppendFormat("UNION ALL " + GetDocumentTSql(request.DatabaseToWorkWith, "OPOR", request.EmailGuid));
					}
					if (filters.ApInvoices)
					{
						sqlBuilder.AppendFormat("UNION ALL " + GetDocumentTSql(request.DatabaseToWorkWith, "OPCH", request.EmailGuid));
					}
					if (filters.Activities)
					{
						sqlBuilder.AppendFormat("UNION ALL " + GetActivityTSql(request.DatabaseToWorkWith, request.EmailGuid));
					}
					break;
				// Any BusinessPartnerType other than the three handled here stops the request
				// before any SQL runs.
				default:
					throw new ArgumentOutOfRangeException();
			}

			// Parameters are bound by name. Every fragment filters on @CardCode, but @EmailGuid
			// appears in the SQL only when the GUID is non-empty.
			DataLayerCommand dataLayerCommand = new DataLayerCommand(sqlBuilder.ToString());
			dataLayerCommand.AddParameter("@CardCode", request.CardCode);
			dataLayerCommand.AddParameter("@EmailGuid", request.EmailGuid);

			using (IDataLayerReader reader = _dataLayerInstance.GetRecords(dataLayerCommand))
			{
				foreach (IDataLayerReaderRow row in reader.Rows)
				{
					ObjectType objectType = (ObjectType)row.GetValueAsInteger("ObjType");

					// Skips the placeholder row added before the switch.
					if ((int)objectType != -999)
					{
						int primaryKey = row.GetValueAsInteger("PrimaryKey");
						int number = row.GetValueAsInteger("Number");
						DateTime date = row.GetValueAsDateTime("Date");
						DateTime dueDate = row.GetValueAsDateTime("DueDate");
						double amount = row.GetValueAsDouble("Amount");
						string currency = row.GetValueAsString("Currency");
						string description = row.GetValueAsString("Description");
						string responsible = row.GetValueAsString("Responsible");
						string status = row.GetValueAsString("Status");
						string emailTracked = row.GetValueAsString("EmailTracked");

						// Without an email GUID the column is the literal 0, which is read here as
						// "0" and turned into an empty string, so callers see "not tracked".
						if (emailTracked == "0")
						{
							emailTracked = "";
						}

						openObjects.Add(new OpenObject(objectType,
								primaryKey,
								number,
								date,
								dueDate,
								amount,
								currency,
								description,
								responsible,
								status,
								emailTracked
							)
						);
					}
				}
			}

			// Rows of different kinds are mixed and ordered only by key. LINQ OrderBy is stable,
			// so rows with equal keys keep the order the query returned them in.
			return openObjects.OrderBy(x => x.PrimaryKey).ToList();
		}

		private string GetSalesOpportunityTSql(string database, string emailGuid)
		{
			// Doubling "]" keeps the database name inside the [..] quoting used below. Each of the
			// other builders repeats this step.
			database = database?.Replace("]", "]]");
			string sEmailTracked;

			// The subquery returns the highest Code of a tracking row that matches this email
			// GUID, this object's type and its key. It is written with a trailing comma so it can
			// sit first in the SELECT list.
			if (!string.IsNullOrEmpty(emailGuid))
			{
				sEmailTracked = string.Format(
				"(SELECT MAX(TS0.Code) FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.U_{2} = @EmailGuid AND TS0.U_{3} = '97' AND TS0.U_{4} = CAST(T0.OpprId AS NVARCHAR(254))) AS EmailTracked,", database, "BOY_F3_TRACK", "BOY_EMAILGUID", "BOY_LINKEDOJBT", "BOY_LINKEDKEY");
			}
			else
			{
				sEmailTracked = string.Format(
				"0 AS EmailTracked,");
			}

			// Status joins the description of the last stage with the closing percentage. For
			// example, CloPrcnt 60.0 is cast to the integer 60 and gives "<stage> (60%)". Only
			// opportunities whose Status is 'O' are returned, and the inner join to OSLP drops
			// those without a matching sales employee.
			return string.Format(
				"SELECT " + sEmailTracked + " 97 AS ObjType, T0.OpprId AS PrimaryKey, T0.OpprId AS Number, T0.OpenDate AS Date, T0.PredDate AS DueDate, T0.MaxSumLoc AS Amount, null AS Currency, T0.Name AS Description, T1.SlpName AS Responsible, (SELECT TS0.Descript FROM [{0}].dbo.OOST TS0 WHERE TS0.Num = T0.StepLast)+' ('+CAST(CAST(CloPrcnt AS INTEGER) AS NVARCHAR(30))+'%)' AS Status FROM [{0}].dbo.OOPR T0 JOIN [{0}].dbo.OSLP T1 ON T0.SlpCode = T1.SlpCode WHERE CardCode = @CardCode AND T0.Status = 'O'",
				database);
		}

		private string GetDocumentTSql(string database, string table, string emailGuid)
		{
			database = database?.Replace("]", "]]");

			string sEmailTracked;

			if (!string.IsNullOrEmpty(emailGuid))
			{
				sEmailTracked = string.Format(
				"(SELECT MAX(TS0.Code) FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.U_{2} = @EmailGuid AND TS0.U_{3} = CAST(T0.ObjType AS NVARCHAR(254)) AND TS0.U_{4} = CAST(T0.DocEntry AS NVARCHAR(254))) AS EmailTracked,", database, "BOY_F3_TRACK", "BOY_EMAILGUID", "BOY_LINKEDOJBT", "BOY_LINKEDKEY");
			}
			else
			{
				sEmailTracked = string.Format(
				"0 AS EmailTracked,");
			}

			// The table name picks the document kind; ObjType comes from the row itself. Amount
			// prefers the foreign-currency total: DocTotalFC 120 with DocTotal 100 gives 120,
			// while DocTotalFC 0 falls back to DocTotal.
			return string.Format(
				"SELECT " + sEmailTracked + " T0.ObjType AS ObjType, T0.DocEntry AS PrimaryKey, T0.DocNum AS Number, T0.DocDate AS Date, T0.DocDueDate AS DueDate, CASE WHEN T0.DocTotalFC <> 0 THEN T0.DocTotalFC ELSE T0.DocTotal END AS Amount, T0.DocCur AS Currency, T0.NumAtCard AS Description, T1.SlpName AS Responsible, '' AS Status FROM [{0}].dbo.{1} T0 JOIN [{0}].dbo.OSLP T1 ON T0.SlpCode = T1.SlpCode WHERE CardCode = @CardCode AND T0.DocStatus = 'O'",
				database, table);
		}

		private string GetActivityTSql(string database, string emailGuid)
		{
			database = database?.Replace("]", "]]");

			string sEmailTracked;

			if (!string.IsNullOrEmpty(emailGuid))
			{
				sEmailTracked = string.Format(
				"(SELECT MAX(TS0.Code) FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.U_{2} = @EmailGuid AND TS0.U_{3} = '33' AND TS0.U_{4} = CAST(T0.ClgCode AS NVARCHAR(254))) AS EmailTracked,", database, "BOY_F3_TRACK", "BOY_EMAILGUID", "BOY_LINKEDOJBT", "BOY_LINKEDKEY");
			}
			else
			{
				sEmailTracked = string.Format(
				"0 AS EmailTracked,");
			}

			// Responsible is the assigned user's name, or the employee's first and last name when
			// no user is set. Status joins Action, contact type name and subject name with the
			// splitter text. ISNULL stops one missing part from making the whole string NULL under
			// SQL Server concatenation.
			return string.Format(
				"SELECT " + sEmailTracked + " 33 AS ObjType, T0.ClgCode AS PrimaryKey, T0.ClgCode AS Number, T0.Recontact AS Date, T0.endDate AS DueDate, null AS Amount, null AS Currency, T0.Details AS Description," +
				"CASE WHEN T0.AttendUser IS NULL THEN T2.firstName+' '+T2.lastName ELSE T1.U_NAME END AS Responsible, ISNULL(T0.Action,'')+'{1}'+ISNULL(T3.Name,'')+'{1}'+ISNULL(T4.Name,'') AS Status FROM [{0}].dbo.OCLG T0 LEFT JOIN [{0}].dbo.OUSR T1 ON T0.AttendUser = T1.INTERNAL_K " +
				"LEFT JOIN [{0}].dbo.OHEM T2 ON T0.AttendEmpl = T2.empID LEFT JOIN [{0}].dbo.OCLT T3 ON T0.CntctType = T3.Code LEFT JOIN [{0}].dbo.OCLS T4 ON T0.CntctSbjct = T4.Code  WHERE CardCode = @CardCode AND T0.Closed <> 'Y' AND T0.inactive <> 'Y'",
				database, "|BOY_SPLITTER|");
		}

		private string GetServiceCallTSql(string database, string emailGuid)
		{
			database = database?.Replace("]", "]]");
			string sEmailTracked;

			if (!string.IsNullOrEmpty(emailGuid))
			{
				sEmailTracked = string.Format(
				"(SELECT MAX(TS0.Code) FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.U_{2} = @EmailGuid AND TS0.U_{3} = CAST(T0.objType AS NVARCHAR(254)) AND TS0.U_{4} = CAST(T0.callID AS NVARCHAR(254))) AS EmailTracked,", database, "BOY_F3_TRACK", "BOY_EMAILGUID", "BOY_LINKEDOJBT", "BOY_LINKEDKEY");
			}
			else
			{
				sEmailTracked = string.Format(
				"0 AS EmailTracked,");
			}

			// For a call in a queue, Responsible is the queue manager's user name rather than the
			// assignee's. DueDate and Amount are always NULL. Calls with status -1 are excluded,
			// and the partner is matched on the customer column.
			return string.Format(
				"SELECT " + sEmailTracked + " T0.objType AS ObjType, T0.callID AS PrimaryKey, T0.DocNum AS Number, T0.createDate AS Date, null AS DueDate, null AS Amount, null AS Currency, T0.subject AS Description, CASE WHEN T0.isQueue = 'Y' THEN T3.U_NAME ELSE T1.U_NAME END AS Responsible, T0.priority AS Status FROM [{0}].dbo.OSCL T0 LEFT JOIN [{0}].dbo.OUSR T1 ON T0.assignee = T1.INTERNAL_K LEFT JOIN [{0}].dbo.OQUE T2 ON T0.Queue = T2.queueID LEFT JOIN [{0}].dbo.OUSR T3 ON T2.manager = T3.INTERNAL_K WHERE T0.customer = @CardCode AND T0.status <> -1",
				database);
		}
	}
}
