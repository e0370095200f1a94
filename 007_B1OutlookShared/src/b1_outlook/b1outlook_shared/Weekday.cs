/*
 * Pairs a DayOfWeek with an integer Offset; the one-argument constructor leaves Offset at 0.
 */
using System;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class Weekday : IWeekday
    {
        public int Offset { get; set; }

        public DayOfWeek DayOfWeek { get; set; }

        public Weekday(DayOfWeek dayOfWeek)
        {
            DayOfWeek = dayOfWeek;
        }

        public Weekday(DayOfWeek dayOfWeek, int offset)
        {
            Offset = offset;
            DayOfWeek = dayOfWeek;
        }
    }
}
