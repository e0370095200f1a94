/*
 * Collects tax codes from two tables of each requested database, OVTG and OSTC, into one list.
 * Each code carries its rate and AR and AP validity flags and is tagged with its database.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Interfaces.Model;
using Common.Model;
using ServerComponent.Worker.Model;
using SBO.DataAccess;
using Connector.Web.Shared.Model;

namespace ServerComponent.Worker.Control
{
    class TaxController : IDataGetController<IDatabaseRequest, BaseResponse<TaxCode>>
    {
        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;

        public TaxController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
        }

        public BaseResponse<TaxCode> Get(HeaderPacket header, IDatabaseRequest request)
        {
            var taxcodes = new List<TaxCode>();
            foreach (var database in request.DatabasesToGetDataFrom)
            {
                // Quoted once and reused by both selects; null becomes empty and each ']' is
                // doubled, so "a]b" becomes a]]b.
                var quotedDatabase = (database ?? string.Empty).Replace("]", "]]");
                var sqlBuilder = _sqlHelper.InitializeSqlBuilder();
                // OVTG has no validity columns, so they come from Category: 'I' gives ValidForAR
                // 'N' and ValidForAP 'Y', 'O' gives the reverse, and anything else gives 'Y' for
                // both. Only rows with Inactive 'N' are read.
                sqlBuilder.AppendFormat("SELECT Code, Name, Rate, CASE Category WHEN 'I' THEN 'N' ELSE 'Y' END AS ValidForAR, CASE Category WHEN 'O' THEN 'N' ELSE 'Y' END  AS ValidForAP FROM [{0}].dbo.OVTG WHERE Inactive = N'N'", quotedDatabase);
                sqlBuilder.AppendFormat("UNION ALL");
                // OSTC supplies its own flags and only rows with Lock 'N' are read; UNION ALL
                // keeps duplicates across both tables.
                sqlBuilder.AppendFormat("SELECT Code, Name, Rate, ValidForAR, ValidForAP FROM [{0}].dbo.OSTC WHERE Lock = N'N'", quotedDatabase);

                var dataLayerCommand = new DataLayerCommand(sqlBuilder.ToString());
                using (var reader = _dataLayerInstance.GetRecords(dataLayerCommand))
                {
                    foreach (var record in reader.Rows)
                    {
                        var code = record.GetValueAsString("Code");
                        var name = record.GetValueAsString("Name");
                        var rate = record.GetValueAsDecimal("Rate");
                        var isValidForAR = record.GetValueAsBoolean("ValidForAR");
                        var isValidForAP = record.GetValueAsBoolean("ValidForAP");

                        var taxcode = new TaxCode(code, name, rate, isValidForAR, isValidForAP, database);
                        taxcodes.Add(taxcode);
                    }
                }
            }
            return new BaseResponse<TaxCode>(taxcodes.ToList());
        }
    }
}
