/*
 * Lists service call problem types for every database the request names. Each database gets its
 * own OSCP query, whose rows become ServiceCallProblemType objects tagged with that database.
 * These are all merged into one list, and the list is empty when the request names no databases.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using ServerComponent.Shared.Control;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
	internal class ServiceCallProblemTypeController : IDataGetController<IDatabaseRequest, BaseResponse<ServiceCallProblemType>>
	{
		private readonly SBO.DataAccess.IDataLayerInstance _dataLayerInstance;
		private readonly SqlHelper _sqlHelper;

		public ServiceCallProblemTypeController(SBO.DataAccess.IDataLayerInstance dataLayerInstance)
		{
			_dataLayerInstance = dataLayerInstance;
			_sqlHelper = new SqlHelper(dataLayerInstance);
		}

		public BaseResponse<ServiceCallProblemType> Get(HeaderPacket header, IDatabaseRequest request)
		{
			var result = new List<ServiceCallProblemType>();

			foreach (var database in request.DatabasesToGetDataFrom)
			{
				var sqlStringBuilder = _sqlHelper.InitializeSqlBuilder();
				sqlStringBuilder.AppendFormat("SELECT T0.prblmTypID AS ProblemTypeId, ");
				sqlStringBuilder.AppendFormat("T0.Name ");
				// The database name has each ] doubled so it remains a single bracketed
				// identifier.
				sqlStringBuilder.AppendFormat("FROM [{0}].dbo.OSCP T0", database?.Replace("]", "]]"));

				var dlc = new SBO.DataAccess.DataLayerCommand(sqlStringBuilder.ToString());
				using (var reader = _dataLayerInstance.GetRecords(dlc))
				{
					foreach (SBO.DataAccess.IDataLayerReaderRow row in reader.Rows)
					{
						var problemTypeId = row.GetValueAsInteger("ProblemTypeId");
						var name = row.GetValueAsString("Name");

						// Tagging with the database keeps equal problem type ids from separate
						// databases distinct.
						var serviceCallProblemType = new ServiceCallProblemType(problemTypeId, name, database);
						result.Add(serviceCallProblemType);
					}
				}
			}

			// ToList gives the response its own copy of the accumulated list.
			return new BaseResponse<ServiceCallProblemType>(result.ToList());
		}
	}
}
