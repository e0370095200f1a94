/*
 * Wraps the absence reasons from AbsenceReasonController into one AbsenceReasonValidValues entry
 * per requested database. Get fetches all reasons for the request in a single call. It then
 * filters them by their Database field for each name in DatabasesToGetDataFrom, so a requested
 * database with no reasons still gets an entry with an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Model;
using Connector.Web.Shared.Model;
using ServerComponent.Worker.Model;
using SBO.DataAccess;

namespace ServerComponent.Worker.Control
{
    public class AbsenceReasonValidValuesController : IDataGetController<BaseDatabaseRequest, BaseResponse<AbsenceReasonValidValues>>
    {
        private readonly AbsenceReasonController _absenceReasonController;

        public AbsenceReasonValidValuesController(IDataLayerInstance dataLayerInstance)
        {
            _absenceReasonController = new AbsenceReasonController(dataLayerInstance);
        }

        public BaseResponse<AbsenceReasonValidValues> Get(HeaderPacket header, BaseDatabaseRequest request)
        {
            BaseResponse<AbsenceReason> absReasons = _absenceReasonController.Get(header, request);
            List<AbsenceReasonValidValues> valuesList = new List<AbsenceReasonValidValues>();
            // If a database is named twice in the request, it gets two entries holding the same
            // reasons.
            foreach (string database in request.DatabasesToGetDataFrom)
            {
                valuesList.Add(new AbsenceReasonValidValues(database, absReasons.Values.Where(x => x.Database == database).ToList()));
            }

            BaseResponse<AbsenceReasonValidValues> response = new BaseResponse<AbsenceReasonValidValues>(valuesList);

            return response;
        }
    }
}
