/*
 * Builds employee valid values for each requested database from the absence reasons returned by
 * AbsenceReasonController, which uses the data layer given to the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Model;
using Connector.Web.Shared.Model;
using SBO.DataAccess;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
    public class EmployeeValidValuesController : IDataController<EmployeeValidValuesRequest, EmployeeValidValuesResponse>
    {
        private readonly AbsenceReasonController _absenceReasonController;
        public EmployeeValidValuesController(IDataLayerInstance dataLayerInstance)
        {
            _absenceReasonController = new AbsenceReasonController(dataLayerInstance);
        }

        public EmployeeValidValuesResponse GetData(EmployeeValidValuesRequest request)
        {
            // Absence reasons are fetched once for the whole request. Each database named in
            // DatabasesToGetDataFrom then gets the subset whose Database matches, in request
            // order, and a database with no matches gets an empty list rather than being left out.
            var absenceReasonResult = _absenceReasonController.GetData(request);

            var temp = new List<EmployeeValidValues>();
            foreach (var database in request.DatabasesToGetDataFrom)
            {
                temp.Add(new EmployeeValidValues(database, absenceReasonResult.Values.Where(x => x.Database == database).ToList()));
            }

            return new EmployeeValidValuesResponse(temp);
        }
    }
}
