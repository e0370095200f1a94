/*
 * Gathers service call origins across all databases named in the request. Each database is queried
 * on OSCO in turn, and every row becomes a ServiceCallOrigin tagged with that database name. All
 * rows go into a single list, which stays empty when no databases are given.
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
	internal class ServiceCallOriginsController : IDataGetController<IDatabaseRequest, BaseResponse<ServiceCallOrigin>>
	{
		private readonly SBO.DataAccess.IDataLayerInstance _dataLayerInstance;
		private readonly SqlHelper _sqlHelper;

		public ServiceCallOriginsController(SBO.DataAccess.IDataLayerInstance dataLayerInstance)
		{
			_dataLayerInstance = dataLayerInstance;
			_sqlHelper = new SqlHelper(dataLayerInstance);
		}

		public BaseResponse<ServiceCallOrigin> Get(HeaderPacket header, IDatabaseRequest request)
		{
			var result = new List<ServiceCallOrigin>();

			foreach (var database in request.DatabasesToGetDataFrom)
			{
				var sqlStringBuilder = _sqlHelper.InitializeSqlBuilder();
				sqlStringBuilder.AppendFormat("SELECT T0.originID, ");
				sqlStringBuilder.AppendFormat("T0.Name ");
				// Any ] in the database name is doubled so the bracketed identifier is not cut
				// short.
				sqlStringBuilder.AppendFormat("FROM [{0}].dbo.OSCO T0", database?.Replace("]", "]]"));

				var dlc = new SBO.DataAccess.DataLayerCommand(sqlStringBuilder.ToString());
				using (var reader = _dataLayerInstance.GetRecords(dlc))
				{
					foreach (SBO.DataAccess.IDataLayerReaderRow row in reader.Rows)
					{
						var originId = row.GetValueAsInteger("originID");
						var name = row.GetValueAsString("Name");

						// The database name is stored with each origin so that entries from
						// different databases can be told apart.
						var serviceCallOrigin = new ServiceCallOrigin(originId, name, database);
						result.Add(serviceCallOrigin);
					}
				}
			}

			// The response receives a copy of the collected list made by ToList.
			return new BaseResponse<ServiceCallOrigin>(result.ToList());
		}
	}
}
