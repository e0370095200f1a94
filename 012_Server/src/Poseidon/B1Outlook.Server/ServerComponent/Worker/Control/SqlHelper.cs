/*
 * Starts SQL builders with a read-uncommitted isolation prefix on non-HANA connections.
 */
using Elderix.Utilities;
using SBO.DataAccess;

namespace ServerComponent.Worker.Control
{
    public class SqlHelper
    {
        private readonly IDataLayerInstance _dataLayerInstance;

        public SqlHelper(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
        }

        internal SqlBuilder InitializeSqlBuilder()
        {
            var sqlBuilder = new SqlBuilder();

            // HANA connections get an empty builder; other connections read without waiting on row
            // locks and accept uncommitted data.
            if (!_dataLayerInstance.Provider.IsHanaConnection)
            {
                sqlBuilder.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED;");
            }

            return sqlBuilder;
        }
    }
}
