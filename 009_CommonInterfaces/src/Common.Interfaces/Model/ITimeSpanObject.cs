/*
 * Holds a duration as TimeSpan2 and as ticks, with read-only text and minute views.
 */
using System;
using Common.Converters;

namespace Common.Interfaces.Model
{
    public interface ITimeSpanObject
    {
        TimeSpan2 TimeSpan { get; set; }
        string Output { get; }
        long Ticks { get; set; }
        double TotalMinutes { get; }
    }
}
