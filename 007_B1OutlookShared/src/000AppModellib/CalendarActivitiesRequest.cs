/*
 * Requests calendar activities from one database for an identified user within a time window,
 * limited to the given activity types. The tag TransferCalendarActivities is set by the
 * parameterless constructor, which the full constructor runs first.
 */
using System;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class CalendarActivitiesRequest : ICalendarActivitiesRequest
    {
        public TransferDataType TransferType { get; set; }
        public string DatabaseToWorkWith { get; set; }
        public IUserIdentificationObject UserIdentificationObject { get; set; }
        /// <summary>
        /// StartingTime and EndingTime bound the requested window. Both are stored exactly as
        /// given, with no ordering enforced between them.
        /// </summary>
        public DateTime StartingTime { get; set; }
        public DateTime EndingTime { get; set; }
        public ActivityTypes ActivityTypesToGet { get; set; }

        public CalendarActivitiesRequest(string database, IUserIdentificationObject userIdentificationObject, DateTime startingTime, DateTime endingTime, ActivityTypes activityTypesToGet) : this()
        {
            DatabaseToWorkWith = database;
            UserIdentificationObject = userIdentificationObject;
            StartingTime = startingTime;
            EndingTime = endingTime;
            ActivityTypesToGet = activityTypesToGet;
        }

        public CalendarActivitiesRequest()
        {
            TransferType = TransferDataType.TransferCalendarActivities;
        }
    }
}
