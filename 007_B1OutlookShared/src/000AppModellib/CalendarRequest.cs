/*
 * Requests calendar data from several databases over a time window, for chosen activity types and,
 * optionally, service calls. Unlike the other requests, the caller supplies the transfer type, and
 * the parameterless constructor leaves every field at its default, including a null database list.
 */
using System;
using System.Collections.Generic;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class CalendarRequest : IDatabaseRequest
    {
        public TransferDataType TransferType { get; set; }
        public List<string> DatabasesToGetDataFrom { get; set; }
        public DateTime StartingTime { get; set; }
        public DateTime EndingTime { get; set; }
        public ActivityTypes ActivityTypesToGet { get; set; }
        public bool GetServiceCalls { get; set; }

        public CalendarRequest(TransferDataType transferType, List<string> databasesToGetDataFrom, DateTime startingTime, DateTime endingTime, ActivityTypes activityTypesToGet, bool getServiceCalls)
        {
            TransferType = transferType;
            DatabasesToGetDataFrom = databasesToGetDataFrom;
            StartingTime = startingTime;
            EndingTime = endingTime;
            ActivityTypesToGet = activityTypesToGet;
            GetServiceCalls = getServiceCalls;
        }

        public CalendarRequest()
        { }
    }
}
