/*
 * Creates, updates and lists sales opportunities. Create and update both look up connection
 * information for the request's database through SubscriptionController, then pass the request to
 * the shared DiApiWorkerController instance. Each returns a response holding the database name and
 * a primary key as text. The listing builds one SQL statement against the given database and runs
 * it through the data layer chosen by the api key. Every row becomes a MyOpenObject with three
 * flags: whether the user is the row's sales person, its owner or its creating user.
 */
using System.Collections.Generic;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;

namespace ServerComponent.Worker.Control
{
	public static class SalesOpportunityController
	{
		/// <summary>
		/// The key in the response is the NewPrimaryKey that CallDiApi reports, so it is only known
		/// once the call has returned.
		/// </summary>
		internal static NewSalesOpportunityResponse AddNewSalesOpportunity(HeaderPacket headerPacket, ISalesOpportunityRequest request)
		{
			var connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(headerPacket, request.DatabaseToWorkWith);
			var apiCallResult = DiApiWorkerController.Instance.CallDiApi(connectionInformation, request);
			return new NewSalesOpportunityResponse(request.DatabaseToWorkWith, apiCallResult.NewPrimaryKey.ToString(), request.SalesOpportunityTransportObject);
		}

		/// <summary>
		/// The CallDiApi result is not read here; the returned key is the one the request's
		/// transport object already carries.
		/// </summary>
		internal static UpdateSalesOpportunityResponse UpdateSalesOpportunity(HeaderPacket headerPacket, ISalesOpportunityRequest request)
		{
			var connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(headerPacket, request.DatabaseToWorkWith);
			DiApiWorkerController.Instance.CallDiApi(connectionInformation, request);

			return new UpdateSalesOpportunityResponse(request.DatabaseToWorkWith, request.SalesOpportunityTransportObject.PrimaryKey.ToString());
		}

		internal static List<MyOpenObject> GetMyOpenSalesOpportunities(string apikey, string database, UserIdentificationObject userIdentificationObject)
		{
			var result = new List<MyOpenObject>();

			var factoryType = DatabaseFactoryController.GetFactoryType(apikey);
			var sqlBuilder = new global::Elderix.Utilities.SqlBuilder();
			// Only the MsSql factory type gets the READ UNCOMMITTED prefix, so this read does not
			// wait on locks held by open transactions; other factory types run the SELECT alone.
			if(factoryType == FactoryType.MsSql)
			{
				sqlBuilder.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
			}
			
			sqlBuilder.AppendFormat("SELECT T0.CardCode AS CardCode,");
			sqlBuilder.AppendFormat("T0.CardName AS CardName,");
			sqlBuilder.AppendFormat("97 AS ObjType,");
			sqlBuilder.AppendFormat("T0.OpprId AS PrimaryKey, ");
			sqlBuilder.AppendFormat("T0.OpprId AS Number,");
			sqlBuilder.AppendFormat("T0.OpenDate AS Date, ");
			sqlBuilder.AppendFormat("T0.PredDate AS DueDate,");
			sqlBuilder.AppendFormat("T0.MaxSumLoc AS Amount,");
			sqlBuilder.AppendFormat("null AS Currency,");
			sqlBuilder.AppendFormat("T0.Name AS Description,");
			sqlBuilder.AppendFormat("T0.SlpCode AS SalesPersonID, ");
			// A null owner becomes -1, so isOwner below is true for such rows only when the user's
			// EmployeeId is also -1.
			sqlBuilder.AppendFormat("ISNULL(T0.Owner,-1) AS OwnerId,");
			sqlBuilder.AppendFormat("T0.UserSign AS UserId,");
			sqlBuilder.AppendFormat("T1.SlpName AS Responsible,");
			// Builds text such as 'Negotiation (40%)' from the description of the last stage plus
			// the closing percentage converted to an integer; 40.7 becomes 40.
			sqlBuilder.AppendFormat("(SELECT TS0.Descript FROM [{0}].dbo.OOST TS0 WHERE TS0.Num = T0.StepLast)+' ('+CAST(CAST(CloPrcnt AS INTEGER) AS NVARCHAR(30))+'%)' AS Status", database?.Replace("]", "]]"));
			// Closing brackets in the database name are doubled so the name stays inside its [ ]
			// quoting. Only open rows ('O') for the bound sales person are returned.
			sqlBuilder.AppendFormat("FROM [{0}].dbo.OOPR T0 JOIN [{0}].dbo.OSLP T1 ON T0.SlpCode = T1.SlpCode WHERE T0.Status = 'O' AND T0.SlpCode = @SalesPersonId", database?.Replace("]", "]]"));

			var sqlHelper = DatabaseFactoryController.GetDataLayer(apikey);
			var dataLayerCommand = new SBO.DataAccess.DataLayerCommand(sqlBuilder.ToString());
			var salesPersonId = userIdentificationObject.SalesPersonId;
			dataLayerCommand.AddParameter("@SalesPersonId", salesPersonId);
			var ownerId = userIdentificationObject.EmployeeId;
			dataLayerCommand.AddParameter("@OwnerId", ownerId);
			var currentUserId = userIdentificationObject.UserId;
			dataLayerCommand.AddParameter("@UserId", currentUserId);

			using (var resultReader = sqlHelper.GetRecords(dataLayerCommand))
			{
				foreach (SBO.DataAccess.IDataLayerReaderRow row in resultReader.Rows)
				{
					var objType = (ObjectType) row.GetValueAsInteger("ObjType");
					var primaryKey = row.GetValueAsInteger("PrimaryKey");
					var number = row.GetValueAsInteger("Number");
					var date = row.GetValueAsDateTime("Date");
					var dueDate = row.GetValueAsDateTime("DueDate");
					var amount = row.GetValueAsDouble("Amount");
					var currency = row.GetValueAsString("Currency");
					var description = row.GetValueAsString("Description");
					var responsible = row.GetValueAsString("Responsible");
					var status = row.GetValueAsString("Status");
					var cardCode = row.GetValueAsString("CardCode");
					var cardName = row.GetValueAsString("CardName");
					// Each flag compares a row value with the matching id from
					// userIdentificationObject, so a row can carry any combination of the three.
					var isSalesPerson = false;
					if (row.GetValueAsInteger("SalesPersonID") == salesPersonId)
						isSalesPerson = true;
					var isOwner = false;
					if (row.GetValueAsInteger("OwnerId") == ownerId)
						isOwner = true;
					var isCurrentUser = false;
					var userId = row.GetValueAsInteger("UserId");
					if (currentUserId == userId)
						isCurrentUser = true;

					result.Add(new MyOpenObject(objType, primaryKey, number, date, dueDate, amount, currency, description, responsible, status, cardCode, cardName, isSalesPerson, isOwner, isCurrentUser));
				}
			}

			return result;
		}
	}
}
