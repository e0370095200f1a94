/*
 * Request contract combining an ActivityTypes selection, a database name, a StartingTime and
 * EndingTime pair, and a user identification object.
 */
using System;
using Common.Model;

namespace Common.Interfaces.Model
{
    public interface ICalendarActivitiesRequest
    {
        ActivityTypes ActivityTypesToGet { get; set; }
        string DatabaseToWorkWith { get; set; }
        DateTime EndingTime { get; set; }
        DateTime StartingTime { get; set; }
        IUserIdentificationObject UserIdentificationObject { get; set; }
    }
}
