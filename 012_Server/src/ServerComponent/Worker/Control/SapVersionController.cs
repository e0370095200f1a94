/*
 * Reads the version number from a database's CINF table once and caches it in a static dictionary
 * shared by every instance. Feature checks answer by comparing that number with 920140.
 */
using System;
using System.Collections.Generic;
using SBO.DataAccess;

namespace ServerComponent.Worker.Control
{
	public class SapVersionController
	{
		private static readonly Dictionary<string, int> CachedSapVersion = new Dictionary<string, int>();

		private readonly SqlHelper _sqlHelper;
		private readonly IDataLayerInstance _dataLayerInstance;

		public SapVersionController(IDataLayerInstance dataLayerInstance)
		{
			_dataLayerInstance = dataLayerInstance;
			_sqlHelper = new SqlHelper(dataLayerInstance);
		}

		public int GetSapVersion(string database)
		{
			// The lock covers both the lookup and the query, so concurrent callers wait and each
			// database name is queried at most once. Entries are never removed.
			lock (CachedSapVersion)
			{
				if (CachedSapVersion.ContainsKey(database))
				{
					return CachedSapVersion[database];
				}

				var sqlStringBuilder = _sqlHelper.InitializeSqlBuilder();
				sqlStringBuilder.AppendFormat("SELECT Version FROM [{0}].dbo.CINF", database?.Replace("]", "]]"));
				var cachedSapVersion = _dataLayerInstance.GetValueAsInteger(sqlStringBuilder.ToString());
				CachedSapVersion.Add(database, cachedSapVersion);

				return cachedSapVersion;
			}
		}

		public bool IsSalesAndPurchaseOpportunityStagesSupported(string database)
		{
			var sapVersion = GetSapVersion(database);
			// Both checks use the same threshold: 920140 passes, 920139 fails.
			return sapVersion >= 920140;
		}

		public bool IsActivityTypeActiveSupported(string database)
		{
			var sapVersion = GetSapVersion(database);
			return sapVersion >= 920140;
		}
	}
}
