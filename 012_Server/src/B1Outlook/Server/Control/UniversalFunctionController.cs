/*
 * Answers two existence checks against a company database by counting rows in its OUTB and CUFD
 * tables. The first asks whether the user table BOY_41_FUNCTIONS is registered, and the second
 * whether that table has the field BOY_REPGRP1. Each answer is stored in a nullable field on first
 * call, so later calls on the same instance return it without querying, whatever apiKey or
 * database they pass.
 */
using B1Connector.Interface.Model;
using B1Connector.Shared.Control;
using Elderix.Utilities;
using SBO.DataAccess;

namespace B1Outlook.Server.Control
{
    public class UniversalFunctionController
    {
        /// <summary>
        /// Null until the matching check first runs; each field caches one of the two answers.
        /// </summary>
        private bool? _existCache;
        private bool? _permissionFeatureCache;

        public bool DoesUniversalFunctionTableExist(string apiKey, string database)
        {
            if (_existCache.HasValue)
                return _existCache.Value;

            var sqlBuilder = new SqlBuilder();
            var type = DatabaseFactoryController.GetFactoryType(apiKey);

            if (type == FactoryType.Hana1)
                sqlBuilder.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED"); 

            sqlBuilder.AppendFormat(
                "SELECT COUNT(*) FROM [{0}].dbo.OUTB WHERE TableName = 'BOY_41_FUNCTIONS'",
                UdfController.EscapeIdentifier(database));

            // Any nonzero count means present.
            var exists = DatabaseFactoryController.GetDataLayer(apiKey).GetValueAsInteger(sqlBuilder.ToString()) !=
                         0;
            _existCache = exists;

            return exists;
        }

        public bool DoesPermissionAndLayoutOptionsExist(string apiKey, string database)
        {
            if (_permissionFeatureCache.HasValue)
                return _permissionFeatureCache.Value;

            var sqlBuilder = new SqlBuilder();
            var type = DatabaseFactoryController.GetFactoryType(apiKey);

            if (type == FactoryType.Hana1)
                sqlBuilder.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");

            sqlBuilder.AppendFormat(
                "SELECT COUNT(*) FROM [{0}].dbo.CUFD WHERE TableID = '@BOY_41_FUNCTIONS' AND AliasID = 'BOY_REPGRP1'",
                UdfController.EscapeIdentifier(database));

            var exists = DatabaseFactoryController.GetDataLayer(apiKey).GetValueAsInteger(sqlBuilder.ToString()) !=
                         0;
            _permissionFeatureCache = exists;

            return exists;
        }
    }
}
