/*
 * Reads code/name or integer key/name pairs from a table in every database listed in the request.
 * It returns them in one list, each entry tagged with its source database, ordered first by
 * database and then by row. Table, column and order-by names go into the SQL text as given, and
 * only the database name is escaped, so callers must pass valid identifiers.
 */
using System.Collections.Generic;
using Common.Interfaces.Model;
using Common.Model;
using SBO.DataAccess;

namespace ServerComponent.Worker.Control
{
    public class ValidValuesController
    {
        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;

        public ValidValuesController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
        }

        internal List<CodeNameValidValue> GetCodeNameValidValueList(IDatabaseRequest request, string table, string codeField, string nameField, string orderByField = null, bool orderDescending = false)
        {
            var validValueObjects = new List<CodeNameValidValue>();

            // An empty DatabasesToGetDataFrom yields an empty list. Each database costs one query.
            foreach (var database in request.DatabasesToGetDataFrom)
            {
                var sqlBuilder = _sqlHelper.InitializeSqlBuilder();

                sqlBuilder.AppendFormat("SELECT");
                sqlBuilder.AppendFormat("{0},", codeField);
                sqlBuilder.AppendFormat("{0}", nameField);
                // Doubling "]" keeps the database name inside its bracket quotes.
                sqlBuilder.AppendFormat("FROM [{0}].dbo.[{1}]", database?.Replace("]", "]]"), table);

                if (!string.IsNullOrWhiteSpace(orderByField))
                {
                    // Without orderDescending the direction is blank, so SQL's default ascending
                    // order applies. With no orderByField, rows come in whatever order the
                    // database returns.
                    sqlBuilder.AppendFormat("ORDER BY {0} {1}", orderByField, orderDescending ? "DESC" : string.Empty);
                }

                var sql = sqlBuilder.ToString();

                var command = new DataLayerCommand(sql);

                using (var rows = _dataLayerInstance.GetRecords(command))
                {
                    foreach (var row in rows.Rows)
                    {
                        var code = row.GetValueAsString(codeField);
                        var name = row.GetValueAsString(nameField);

                        // The database name is stored on every entry so that lists merged from
                        // several databases stay distinguishable.
                        var validValueObject = new CodeNameValidValue(code, name, database);

                        validValueObjects.Add(validValueObject);
                    }
                }
            }

            return validValueObjects;
        }

        /// <summary>
        /// Works the same way as GetCodeNameValidValueList, except that the key column is read as
        /// an integer and the list is typed by the interface.
        /// </summary>
        internal List<IKeyNameValidValue> GetKeyNameValidValueList(IDatabaseRequest request, string table, string keyField, string nameField, string orderByField = null, bool orderDescending = false)
        {
            var validValueObjects = new List<IKeyNameValidValue>();

            foreach (var database in request.DatabasesToGetDataFrom)
            {
                var sqlBuilder = _sqlHelper.InitializeSqlBuilder();

                sqlBuilder.AppendFormat("SELECT");
                sqlBuilder.AppendFormat("{0},", keyField);
                sqlBuilder.AppendFormat("{0}", nameField);
                sqlBuilder.AppendFormat("FROM [{0}].dbo.[{1}]", database?.Replace("]", "]]"), table);

                if (!string.IsNullOrWhiteSpace(orderByField))
                {
                    sqlBuilder.AppendFormat("ORDER BY {0} {1}", orderByField, orderDescending ? "DESC" : string.Empty);
                }

                var sql = sqlBuilder.ToString();

                var command = new DataLayerCommand(sql);

                using (var rows = _dataLayerInstance.GetRecords(command))
                {
                    foreach (var row in rows.Rows)
                    {
                        var key = row.GetValueAsInteger(keyField);
                        var name = row.GetValueAsString(nameField);

                        var validValueObject = new KeyNameValidValue(key, name, database);

                        validValueObjects.Add(validValueObject);
                    }
                }
            }

            return validValueObjects;
        }
    }
}
