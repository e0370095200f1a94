/*
 * Wraps a TimeSpan2 for transfer. Only TimeSpan is serialized, through its converter; Output,
 * Ticks and TotalMinutes are ignored by JSON and are worked out from it.
 */
using System;
using Common.Converters;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
    public class TimeSpanObject : ITimeSpanObject
    {
        [JsonConverter(typeof(Timespan2Converter))]
        public TimeSpan2 TimeSpan { get; set; }

        [JsonIgnore]
        public string Output
        {
            get
            {
                // A negative span shows as "None", zero shows as "0 minutes", and anything else is
                // formatted with the "f" format.
                if (TimeSpan.Ticks < 0)
                {
                    return "None";
                }

                if (TimeSpan.IsZero)
                {
                    return "0 minutes";
                }

                return TimeSpan.ToString("f");
            }
        }

        [JsonIgnore]
        public long Ticks { get { return TimeSpan.Ticks; } set { TimeSpan = TimeSpan2.FromTicks(value); } }

        [JsonIgnore]
        public double TotalMinutes { get { return TimeSpan.TotalMinutes; } }

        public TimeSpanObject(TimeSpan2 timeSpan)
        {
            TimeSpan = timeSpan;
        }

        public TimeSpanObject()
        {
        }
    }
}
