/*
 * Lists users from table OUSR of each requested database as B1User items. Each item carries the
 * user's code, name, numeric id and the database it came from. A query is built and run per
 * database, and all rows are gathered into one flat response.
 */
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using ServerComponent.Worker.Model;
using SBO.DataAccess;
using System.Collections.Generic;

namespace ServerComponent.Worker.Control
{
    public class B1UserController : IDataGetController<IDatabaseRequest, BaseResponse<B1User>>
    {
        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;

        public B1UserController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
        }

        public BaseResponse<B1User> Get(HeaderPacket header, IDatabaseRequest request)
        {
            List<B1User> values = new List<B1User>();

            foreach (string database in request.DatabasesToGetDataFrom)
            {
                SqlBuilder sqlSelect = _sqlHelper.InitializeSqlBuilder();
                // Columns are aliased to Code, Name and Id so that the row readers below can use
                // those names.
                sqlSelect.AppendFormat("SELECT T0.USER_CODE AS Code,");
                sqlSelect.AppendFormat("T0.U_NAME AS Name, ");
                sqlSelect.AppendFormat("T0.USERID AS Id");
                // Doubling closing brackets keeps the database name inside the bracketed
                // identifier.
                sqlSelect.AppendFormat("FROM [{0}].dbo.OUSR T0", database.Replace("]", "]]"));
                // Users whose GROUPS value is 99 are left out of the list.
                sqlSelect.AppendFormat("WHERE GROUPS <> 99");                
                DataLayerCommand dataLayerCommand = new DataLayerCommand(sqlSelect.ToString());

                using (IDataLayerReader dataLayerReader = _dataLayerInstance.GetRecords(dataLayerCommand))
                {
                    foreach (IDataLayerReaderRow dataLayerRow in dataLayerReader.Rows)
                    {                        
                        string code = dataLayerRow.GetValueAsString("Code");
                        string name = dataLayerRow.GetValueAsString("Name");
                        int id = dataLayerRow.GetValueAsInteger("Id");
                        // Each user keeps its database so that the flat list can be split by
                        // database later.
                        B1User user = new B1User(code, name, id, database);

                        values.Add(user);
                    }
                }
            }
            
            BaseResponse<B1User> response = new BaseResponse<B1User>(values);
            
            return response;
        }
    }
}
