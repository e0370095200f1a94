/*
 * Collects service call types from every database listed in the request. For each name it reads
 * OSCT, turns each row into a ServiceCallCallType tagged with that database, and appends it to one
 * combined list. An empty database list therefore yields an empty response.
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
	internal class ServiceCallCallTypeController : IDataGetController<IDatabaseRequest, BaseResponse<ServiceCallCallType>>
	{
		private readonly SBO.DataAccess.IDataLayerInstance _dataLayerInstance;
		private readonly SqlHelper _sqlHelper;

		public ServiceCallCallTypeController(SBO.DataAccess.IDataLayerInstance dataLayerInstance)
		{
			_dataLayerInstance = dataLayerInstance;
			_sqlHelper = new SqlHelper(dataLayerInstance);
		}

		public BaseResponse<ServiceCallCallType> Get(HeaderPacket header, IDatabaseRequest request)
		{
			var result = new List<ServiceCallCallType>();

			foreach (var database in request.DatabasesToGetDataFrom)
			{
				var sqlStringBuilder = _sqlHelper.InitializeSqlBuilder();
				sqlStringBuilder.AppendFormat("SELECT T0.callTypeID AS CallTypeId, ");
				sqlStringBuilder.AppendFormat("T0.Name ");
				// Closing brackets are doubled so the database name stays within its [ ] quoting.
				sqlStringBuilder.AppendFormat("FROM [{0}].dbo.OSCT T0", database?.Replace("]", "]]"));

				var dlc = new SBO.DataAccess.DataLayerCommand(sqlStringBuilder.ToString());
				using (var reader = _dataLayerInstance.GetRecords(dlc))
				{
					foreach (SBO.DataAccess.IDataLayerReaderRow row in reader.Rows)
					{
						var callTypeId = row.GetValueAsInteger("CallTypeID");
						var name = row.GetValueAsString("Name");

						// Because the source database travels with each entry, equal ids from
						// different databases remain distinguishable.
						var serviceCallCallType = new ServiceCallCallType(callTypeId, name, database);
						result.Add(serviceCallCallType);
					}
				}
			}

			// ToList hands the response a fresh copy of the gathered list.
			return new BaseResponse<ServiceCallCallType>(result.ToList());
		}
	}
}
