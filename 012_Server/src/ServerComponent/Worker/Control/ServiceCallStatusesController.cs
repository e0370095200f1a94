/*
 * Reads service call statuses from each database listed in the request. One OSCS query runs per
 * database, and each row is wrapped in a ServiceCallStatus carrying that database's name. All rows
 * are appended to one list, which remains empty if the request lists no databases.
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
	internal class ServiceCallStatusesController : IDataGetController<IDatabaseRequest, BaseResponse<ServiceCallStatus>>
	{
		private readonly SBO.DataAccess.IDataLayerInstance _dataLayerInstance;
		private readonly SqlHelper _sqlHelper;

		public ServiceCallStatusesController(SBO.DataAccess.IDataLayerInstance dataLayerInstance)
		{
			this._dataLayerInstance = dataLayerInstance;
			_sqlHelper = new SqlHelper(dataLayerInstance);
		}

		public BaseResponse<ServiceCallStatus> Get(HeaderPacket header, IDatabaseRequest request)
		{
			var result = new List<ServiceCallStatus>();

			foreach (var database in request.DatabasesToGetDataFrom)
			{
				var sqlStringBuilder = _sqlHelper.InitializeSqlBuilder();
				sqlStringBuilder.AppendFormat("SELECT T0.statusID, ");
				sqlStringBuilder.AppendFormat("T0.Name ");
				// The database name has its closing brackets doubled so it stays within the [ ]
				// quoting.
				sqlStringBuilder.AppendFormat("FROM [{0}].dbo.OSCS T0", database?.Replace("]", "]]"));

				var dlc = new SBO.DataAccess.DataLayerCommand(sqlStringBuilder.ToString());
				using (var reader = _dataLayerInstance.GetRecords(dlc))
				{
					foreach (SBO.DataAccess.IDataLayerReaderRow row in reader.Rows)
					{
						var statusId = row.GetValueAsInteger("statusID");
						var name = row.GetValueAsString("Name");

						// Storing the source database with each status keeps identical status ids
						// from different databases apart.
						var serviceCallStatus = new ServiceCallStatus(statusId, name, database);
						result.Add(serviceCallStatus);
					}
				}
			}

			// ToList passes the response a fresh copy of the status list.
			return new BaseResponse<ServiceCallStatus>(result.ToList());
		}
	}
}
