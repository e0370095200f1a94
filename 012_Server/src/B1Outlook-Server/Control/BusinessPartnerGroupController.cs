/*
 * Reads business partner groups from table OCRG of each requested database and returns them as one
 * flat list of BpGroup items. Each database is queried separately, and its GroupType code is
 * mapped to a BusinessPartnerType. Each database's list is capped at 500 groups, with an error
 * logged when more were found. All per-database lists are then joined in request order.
 */
using System.Collections.Generic;
using System.Linq;
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Logging;
using Common.Model;
using Connector.Web.Shared.Model;
using Microsoft.Practices.ServiceLocation;
using ServerComponent.Worker.Model;
using SBO.DataAccess;

namespace ServerComponent.Worker.Control
{
    internal class BusinessPartnerGroupController : IDataGetController<IDatabaseRequest, BaseResponse<BpGroup>>
    {
        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;

        public BusinessPartnerGroupController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
        }

        public BaseResponse<BpGroup> Get(HeaderPacket header, IDatabaseRequest request)
        {
            List<BpGroup> values = new List<BpGroup>();
            // Holds one already-capped list per database; they are joined after the loop.
            List<List<BpGroup>> listOfLists = new List<List<BpGroup>>();
            foreach (string database in request.DatabasesToGetDataFrom)
            {
                List<BpGroup> currentDatabaseList = new List<BpGroup>();

                SqlBuilder sqlSelect = _sqlHelper.InitializeSqlBuilder();
                sqlSelect.AppendFormat("SELECT T0.GroupCode, T0.GroupName, T0.GroupType");
                sqlSelect.AppendFormat("FROM [{0}].dbo.OCRG T0", database.Replace("]", "]]"));
                DataLayerCommand dataLayerCommand = new DataLayerCommand(sqlSelect.ToString());
                using (IDataLayerReader dataLayerReader = _dataLayerInstance.GetRecords(dataLayerCommand))
                {
                    foreach (IDataLayerReaderRow dataLayerRow in dataLayerReader.Rows)
                    {
                        int groupCode = dataLayerRow.GetValueAsInteger("GroupCode");
                        string groupName = dataLayerRow.GetValueAsString("GroupName");
                        string qgType = dataLayerRow.GetValueAsString("GroupType");
                        // Starting at Customer means that any GroupType other than C or S,
                        // including null, also ends up as Customer.
                        BusinessPartnerType type = BusinessPartnerType.Customer;
                        switch (qgType)
                        {
                            case "C":
                                type = BusinessPartnerType.Customer;
                                break;
                            case "S":
                                // Only C and S are recognised, and S maps to Lead.
                                type = BusinessPartnerType.Lead;
                                break;
                        }
                        var qualificationGroup = new BpGroup(groupCode, groupName, type, database);

                        currentDatabaseList.Add(qualificationGroup);
                    }
                }

                // The cap applies per database. For example, 620 groups in one database log an
                // error and keep only the first 500 in the order the query returned them, and the
                // query has no ORDER BY.
                if (currentDatabaseList.Count > 500)
                {
                    ServiceLocator.Current.GetInstance<ILogController>().LogMessage($"More than 500 BP groups in database {database}", LogEntryType.Error);
                }

                listOfLists.Add(currentDatabaseList.Take(500).ToList());

            }

            // Concatenation keeps the order of the requested databases.
            foreach (List<BpGroup> list in listOfLists)
            {
                values.AddRange(list);                
            }
            BaseResponse<BpGroup> response = new BaseResponse<BpGroup>(values);

            return response;
        }
    }
}
