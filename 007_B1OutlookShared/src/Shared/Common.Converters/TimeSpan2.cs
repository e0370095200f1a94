/*
 * Wraps a TimeSpan that can write itself in words. ToString("f") lists the non-zero days, hours,
 * minutes and seconds, while any other format goes straight to TimeSpan.ToString.
 */
using System;
using System.Collections.Generic;

namespace Common.Converters
{
    /// <summary>
    /// A time span that can write itself in words ("f": "1 hour 30 minutes"), used for reminder times.
    /// </summary>
    public struct TimeSpan2
    {
        private readonly TimeSpan _value;

        public TimeSpan2(TimeSpan value)
        {
            _value = value;
        }

        public long Ticks => _value.Ticks;

        public bool IsZero => _value.Ticks == 0;

        public double TotalMinutes => _value.TotalMinutes;

        public static TimeSpan2 FromTicks(long ticks)
        {
            return new TimeSpan2(TimeSpan.FromTicks(ticks));
        }

        public static TimeSpan2 FromSeconds(double seconds)
        {
            return new TimeSpan2(TimeSpan.FromSeconds(seconds));
        }

        public string ToString(string format)
        {
            if (format != "f")
            {
                return _value.ToString(format);
            }
            // Duration drops the sign, so minus 90 minutes also reads "1 hour 30 minutes".
            var value = _value.Duration();
            var parts = new List<string>();
            // Zero components are skipped and milliseconds are ignored. For example, 1 day 0 hours
            // 5 minutes gives "1 day 5 minutes".
            AddPart(parts, value.Days, "day");
            AddPart(parts, value.Hours, "hour");
            AddPart(parts, value.Minutes, "minute");
            AddPart(parts, value.Seconds, "second");
            // A zero span, or one shorter than a second, prints as "0 minutes".
            return parts.Count == 0 ? "0 minutes" : string.Join(" ", parts);
        }

        public override string ToString()
        {
            return _value.ToString();
        }

        private static void AddPart(List<string> parts, int count, string unit)
        {
            if (count != 0)
            {
                // The singular is used only for exactly 1. For example, 2 gives "2 hours".
                parts.Add(count + " " + unit + (count == 1 ? string.Empty : "s"));
            }
        }
    }
}
