/*
 * Pairs a DayOfWeek with an integer offset; the default DayOfWeek is Sunday (0).
 */
using System;

namespace Common.Interfaces.Model
{
    public interface IWeekday
    {
        int Offset { get; set; }

        DayOfWeek DayOfWeek { get; set; }
    }
}
