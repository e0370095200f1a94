/*
 * Collects active service call queues from every database in the request. Each OQUE query keeps
 * only rows whose inactive flag is 'N'. Every row becomes a ServiceCallQueue tagged with its
 * database and is appended to one combined list.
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
	internal class ServiceCallQueueController : IDataGetController<IDatabaseRequest, BaseResponse<ServiceCallQueue>>
	{
		private readonly SBO.DataAccess.IDataLayerInstance _dataLayerInstance;
		private readonly SqlHelper _sqlHelper;

		public ServiceCallQueueController(SBO.DataAccess.IDataLayerInstance dataLayerInstance)
		{
			this._dataLayerInstance = dataLayerInstance;
			this._sqlHelper = new SqlHelper(dataLayerInstance);
		}

		public BaseResponse<ServiceCallQueue> Get(HeaderPacket header, IDatabaseRequest request)
		{
			var result = new List<ServiceCallQueue>();

			foreach (var database in request.DatabasesToGetDataFrom)
			{
				var sqlStringBuilder = _sqlHelper.InitializeSqlBuilder();
				sqlStringBuilder.AppendFormat("SELECT T0.queueID, ");
				sqlStringBuilder.AppendFormat("T0.descript ");
				// Doubling ] keeps the database name inside its [ ] quoting.
				sqlStringBuilder.AppendFormat("FROM [{0}].dbo.OQUE T0", database?.Replace("]", "]]"));
				sqlStringBuilder.AppendFormat("WHERE T0.inactive = 'N'");

				var dlc = new SBO.DataAccess.DataLayerCommand(sqlStringBuilder.ToString());
				using (var reader = _dataLayerInstance.GetRecords(dlc))
				{
					foreach (SBO.DataAccess.IDataLayerReaderRow row in reader.Rows)
					{
						// The queue id is read as a string, unlike the integer ids read by the
						// other lookup controllers.
						var queueId = row.GetValueAsString("queueID");
						var description = row.GetValueAsString("descript");

						var serviceCallQueue = new ServiceCallQueue(queueId, description, database);
						result.Add(serviceCallQueue);
					}
				}
			}

			// The response is built from a ToList copy of the collected queues.
			return new BaseResponse<ServiceCallQueue>(result.ToList());
		}
	}
}
