/*
 * Answers two questions per database name, each with a COUNT query through the injected data
 * layer: whether OUTB registers the BOY_41_FUNCTIONS table, and whether CUFD defines its
 * BOY_REPGRP1 field. The table check uses a locked dictionary cache, while the field check
 * remembers the answer for only one database.
 */
using System;
using System.Collections.Generic;
using Elderix.Utilities;
using Microsoft.Practices.ServiceLocation;
using Newtonsoft.Json;
using SBO.DataAccess;
using SBO.DataAccess.AdoNet;
using SBO.DataAccess.Hana;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Control.Tsql;
using ServerComponent.Shared.Model;

namespace ServerComponent.Worker.Control
{
    public class UniversalFunctionController
    {
        private readonly IDataLayerInstance _dataLayerInstance;
        /// <summary>
        /// Holds the last field-check answer, valid only while _permissionFeatureDatabase equals
        /// the requested name; asking about another database replaces it.
        /// </summary>
        private bool? _permissionFeatureCache;
        private string _permissionFeatureDatabase;
        private readonly SqlHelper _sqlHelper;
        /// <summary>
        /// Stores table-existence results by database name and is cleared as a whole once
        /// _lastCacheDate is more than five minutes old.
        /// </summary>
        private readonly Dictionary<string, bool> _cache = new Dictionary<string, bool>();
        private DateTime _lastCacheDate = DateTime.MinValue;

        public UniversalFunctionController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
        }

        public bool DoesUniversalFunctionTableExist(string database)
        {
            lock (_cache)
            {
                // The age counts from the last added entry, so repeated cache hits do not extend
                // it. A null database throws ArgumentNullException at ContainsKey.
                if ((DateTime.Now - _lastCacheDate).TotalMinutes > 5)
                    _cache.Clear();

                if (_cache.ContainsKey(database))
                    return _cache[database];

                var sql = _sqlHelper.InitializeSqlBuilder();
                // The name sits inside brackets, so each ']' is doubled; any non-zero count means
                // the table exists.
                sql.AppendFormat("SELECT COUNT(*) FROM [{0}].dbo.OUTB WHERE TableName = 'BOY_41_FUNCTIONS'", database?.Replace("]", "]]"));
                var result = _dataLayerInstance.GetValueAsInteger(sql.ToString()) != 0;

                _cache.Add(database, result);
                _lastCacheDate = DateTime.Now;

                return result;
            }
        }

        public bool DoesPermissionAndLayoutOptionsExist(string database)
        {
            if (_permissionFeatureCache.HasValue && _permissionFeatureDatabase == database)
                return _permissionFeatureCache.Value;

            var sql = _sqlHelper.InitializeSqlBuilder();
            sql.AppendFormat("SELECT COUNT(*) FROM [{0}].dbo.CUFD WHERE TableID = '@BOY_41_FUNCTIONS' AND AliasID = 'BOY_REPGRP1'", database?.Replace("]", "]]"));
            var result = _dataLayerInstance.GetValueAsInteger(sql.ToString()) != 0;
            _permissionFeatureCache = result;
            _permissionFeatureDatabase = database;
            return result;
        }
    }
}
