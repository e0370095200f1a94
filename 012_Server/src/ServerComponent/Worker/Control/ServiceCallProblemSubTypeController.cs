/*
 * Returns service call problem subtypes from each database in the request. The loop runs one OPST
 * query per database name and wraps every row in a ServiceCallProblemSubType tagged with its
 * database. All rows are appended to one list, so rows from several databases end up side by side
 * and no databases means an empty result.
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
	internal class ServiceCallProblemSubTypeController : IDataGetController<IDatabaseRequest, BaseResponse<ServiceCallProblemSubType>>
	{
		private readonly SBO.DataAccess.IDataLayerInstance _dataLayerInstance;
		private readonly SqlHelper _sqlHelper;

		public ServiceCallProblemSubTypeController(SBO.DataAccess.IDataLayerInstance dataLayerInstance)
		{
			_dataLayerInstance = dataLayerInstance;
			_sqlHelper = new SqlHelper(dataLayerInstance);
		}

		public BaseResponse<ServiceCallProblemSubType> Get(HeaderPacket header, IDatabaseRequest request)
		{
			var result = new List<ServiceCallProblemSubType>();

			foreach (var database in request.DatabasesToGetDataFrom)
			{
				var sqlStringBuilder = _sqlHelper.InitializeSqlBuilder();
				sqlStringBuilder.AppendFormat("SELECT T0.ProSubTyId, ");
				sqlStringBuilder.AppendFormat("T0.Name ");
				// A closing bracket inside the database name is written twice, keeping the name
				// inside its [ ] delimiters.
				sqlStringBuilder.AppendFormat("FROM [{0}].dbo.OPST T0", database?.Replace("]", "]]"));

				var dlc = new SBO.DataAccess.DataLayerCommand(sqlStringBuilder.ToString());
				using (var reader = _dataLayerInstance.GetRecords(dlc))
				{
					foreach (SBO.DataAccess.IDataLayerReaderRow row in reader.Rows)
					{
						var proSubTypeId = row.GetValueAsInteger("ProSubTyId");
						var name = row.GetValueAsString("Name");

						// Each subtype records which database it came from, since ids may repeat
						// across databases.
						var serviceCallProblemSubType = new ServiceCallProblemSubType(proSubTypeId, name, database);
						result.Add(serviceCallProblemSubType);
					}
				}
			}

			// The list passed to the response is a copy produced by ToList.
			return new BaseResponse<ServiceCallProblemSubType>(result.ToList());
		}
	}
}
