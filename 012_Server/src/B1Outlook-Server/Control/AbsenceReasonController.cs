/*
 * Gathers the absence reasons in use in each requested company database. For every database name,
 * one query joins HEM1 to OHEM, keeps rows of employees with no termination date and a non-empty
 * reason, and takes the distinct reasons. Each reason becomes an AbsenceReason tagged with its
 * database, and all of them are returned together in one BaseResponse.
 */
using System.Collections.Generic;
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using ServerComponent.Worker.Model;
using SBO.DataAccess;

namespace ServerComponent.Worker.Control
{
    internal class AbsenceReasonController : IDataGetController<IDatabaseRequest, BaseResponse<AbsenceReason>>
    {
        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;

        public AbsenceReasonController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
        }

        public BaseResponse<AbsenceReason> Get(HeaderPacket header, IDatabaseRequest request)
        {
            List<AbsenceReason> values = new List<AbsenceReason>();

            foreach (string database in request.DatabasesToGetDataFrom)
            {
                SqlBuilder sqlSelect = _sqlHelper.InitializeSqlBuilder();
                sqlSelect.AppendFormat("SELECT DISTINCT T0.reason AS Reason");
                // Doubling any ] keeps the name inside its bracketed identifier: a database named
                // a]b is written [a]]b].
                sqlSelect.AppendFormat("FROM [{0}].dbo.HEM1 T0 JOIN [{0}].dbo.OHEM T1 ON T0.empID = T1.empID", database.Replace("]", "]]"));
                // ISNULL turns NULL into '' so one comparison drops both missing and empty
                // reasons.
                sqlSelect.AppendFormat("WHERE T1.termDate IS NULL AND ISNULL(T0.reason, '') <> ''");

                DataLayerCommand dataLayerCommand = new DataLayerCommand(sqlSelect.ToString());
                using (IDataLayerReader dataLayerReader = _dataLayerInstance.GetRecords(dataLayerCommand))
                {
                    foreach (IDataLayerReaderRow dataLayerRow in dataLayerReader.Rows)
                    {
                        values.Add(new AbsenceReason(database, dataLayerRow.GetValueAsString("Reason")));
                    }
                }
            }

            return new BaseResponse<AbsenceReason>(values);
        }
    }
}
