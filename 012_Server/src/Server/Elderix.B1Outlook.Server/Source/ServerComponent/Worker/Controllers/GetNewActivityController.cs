/*
 * Prepares an unsaved activity for a business partner. It looks up the partner's CardName and the
 * selected contact's phone, throws if the partner does not exist, and fills an
 * ActivityTransportObject from the request with number 0. The UDFs defined on OCLG are fetched
 * through GetUdfControllerLegacy and attached empty with their default values. The result is
 * wrapped in a GetActivityResponse for the same database.
 */
using System;
using System.Linq;
using ServerComponent.Worker.Model;
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using SBO.DataAccess;

namespace ServerComponent.Worker.Control
{
    public class GetNewActivityController : IDataGetController<GetNewActivityRequest, GetActivityResponse>
    {

        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;
        private readonly GetUdfControllerLegacy _getUdfController;

        public GetNewActivityController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
            _getUdfController = new GetUdfControllerLegacy(_dataLayerInstance);
        }

        public GetActivityResponse Get(HeaderPacket header, GetNewActivityRequest request)
        {
            var sqlBuilder = _sqlHelper.InitializeSqlBuilder();
            // Closing brackets are doubled so the name stays inside the [ ] quoting, e.g. x]y
            // becomes [x]]y].
            var database = request.DatabaseToWorkWith?.Replace("]", "]]");

            sqlBuilder.AppendFormat("SELECT ");
            sqlBuilder.AppendFormat("T0.CardName,");
            // This scalar subquery is tied to @CntCode. It yields Tel1 of the OCPR row matching
            // both the partner and the contact code, or null when there is none, without dropping
            // the partner row.
            sqlBuilder.AppendFormat("(Select TS0.Tel1 From [{0}].dbo.OCPR TS0 where TS0.CardCode = T0.CardCode AND TS0.CntctCode = @CntCode) as ContactPhone", database);
            sqlBuilder.AppendFormat("FROM");
            // NOLOCK reads the partner row without taking shared locks.
            sqlBuilder.AppendFormat("[{0}].dbo.OCRD T0 WITH (NOLOCK)", database);
            sqlBuilder.AppendFormat("WHERE T0.CardCode = @CardCode");

            IDataLayerCommand query = new DataLayerCommand(sqlBuilder.ToString());

            query.AddParameter("@CardCode", request.TransportObject.CardCode);
            query.AddParameter("@CntCode", request.TransportObject.ContactCode);

            using (var record = _dataLayerInstance.GetRecord(query))
            {
                // An unknown CardCode stops here, before the UDF lookup runs.
                if (!record.HasRow)
                {
                    throw new Exception("Activity could not be created as Business Partner with CardCode '" + request.TransportObject.CardCode + "' was not found");
                }

                // Each UDF defined on OCLG becomes an empty UdfEx holding its default value.
                var udfExs = _getUdfController.Get(header, new UdfsRequest(request.DatabaseToWorkWith, "OCLG")).Udfs.Values.Select(x => x.GetAsEmptyUdfExWithDefaultValue()).ToList();

                var cardName = record.GetValueAsString("CardName");
                var contactPhone = record.GetValueAsString("ContactPhone");

                // Only CardName, ContactPhone and the UDF list come from the database; every other
                // value is copied from the request, with the activity number fixed at 0. A null
                // ReminderTime gives 15 * 60 = 900; otherwise TotalMinutes * 60 is passed, so 30
                // minutes gives 1800. A null RecurrencePattern gives RecurrenceType.None.
                var activityTransportObject = new ActivityTransportObject(
                    request.DatabaseToWorkWith,
                    0,
                    cardName,
                    request.TransportObject.CardCode,
                    request.TransportObject.ContactCode,
                    request.TransportObject.ContactName,
                    request.TransportObject.Activity,
                    request.TransportObject.Type,
                    request.TransportObject.Subject,
                    request.TransportObject.Remarks,
                    request.TransportObject.Start,
                    request.TransportObject.End,
                    request.TransportObject.Content,
                    request.TransportObject.SelectedActivityUserTypeAndId,
                    request.TransportObject.Reminder,
                    request.TransportObject.ReminderTime == null ? 15 * 60 : request.TransportObject.ReminderTime.TotalMinutes * 60,
                    request.TransportObject.Closed,
                    request.TransportObject.RecurrencePattern == null ? RecurrenceType.None : request.TransportObject.RecurrencePattern.RecurrenceType,
                    request.TransportObject.PreviousActivityNumber,
                    request.TransportObject.Attachments,
                    request.TransportObject.LinkedDocType,
                    request.TransportObject.LinkedDocEntry,
                    request.TransportObject.LinkedDocNum,
                    udfExs,
                    request.TransportObject.Personal,
                    request.TransportObject.Inactive,
                    request.TransportObject.Priority,
                    request.TransportObject.ContactDate,
                    request.TransportObject.ContactTime,
                    request.TransportObject.LinkedParentType,
                    request.TransportObject.LinkedParentNumber,
                    contactPhone);

                // MeetingAddress is copied only for meetings; other activity types keep what the
                // constructor set.
                if (request.TransportObject.Activity == ActivityTypes.Meeting)
                {
                    activityTransportObject.MeetingAddress = request.TransportObject.MeetingAddress;
                }

                return new GetActivityResponse(request.DatabaseToWorkWith, activityTransportObject);
            }
        }

    }
}
