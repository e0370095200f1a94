/*
 * Reads activity subjects, the rows of table OCLS, from each requested database and returns them
 * as one flat list. For every database it builds a SELECT with SqlBuilder. It adds the Active =
 * 'Y' filter only when SapVersionController reports support for that database. It then runs the
 * query through the shared data layer and maps each row to an ActivitySubject tagged with the
 * database name.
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
    internal class ActivitySubjectController : IDataGetController<IDatabaseRequest, BaseResponse<IActivitySubject>>
    {
        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;
        private readonly SapVersionController _sapVersionController;

        public ActivitySubjectController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
            _sapVersionController = new SapVersionController(dataLayerInstance);
        }


        public BaseResponse<IActivitySubject> Get(HeaderPacket header, IDatabaseRequest request)
        {
            List<IActivitySubject> values = new List<IActivitySubject>();

            foreach (string database in request.DatabasesToGetDataFrom)
            {
                SqlBuilder sqlSelect = _sqlHelper.InitializeSqlBuilder();
                sqlSelect.AppendFormat("SELECT T0.Code, ");
                sqlSelect.AppendFormat("T0.Name, ");
                sqlSelect.AppendFormat("T0.Type");
                // The database name becomes the bracketed prefix of the table, so each pass of the
                // loop queries a different database through the same data layer instance.
                sqlSelect.AppendFormat("FROM [{0}].dbo.OCLS T0", database);
                // Checked per database because the answer can differ between the databases of one
                // request; without support, all subjects are returned, active or not.
                if (_sapVersionController.IsActivityTypeActiveSupported(database))
                {
                    sqlSelect.AppendFormat("WHERE T0.Active = N'Y'");
                }
                sqlSelect.AppendFormat("ORDER BY T0.Name");
                
                DataLayerCommand dataLayerCommand = new DataLayerCommand(sqlSelect.ToString());
                using (IDataLayerReader dataLayerReader = _dataLayerInstance.GetRecords(dataLayerCommand))
                {
                    foreach (IDataLayerReaderRow dataLayerRow in dataLayerReader.Rows)
                    {
                        int code = dataLayerRow.GetValueAsInteger("Code");
                        string name = dataLayerRow.GetValueAsString("Name");
                        int type = dataLayerRow.GetValueAsInteger("Type");
                        ActivitySubject activityType = new ActivitySubject(code, name, type, database);

                        values.Add(activityType);
                    }
                }
            }

            // Rows from all databases share one list, and each item carries its database so that
            // callers such as ActivityValidValuesController can split them again.
            return new BaseResponse<IActivitySubject>(values);
        }
    }
}
