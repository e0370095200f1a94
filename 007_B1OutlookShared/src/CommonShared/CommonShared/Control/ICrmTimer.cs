/*
 * Timer contract: start, stop, set the interval in seconds, and track update and total times.
 */
using System;

namespace Common.Control
{
    public interface ICrmTimer
    {
        DateTime LastUpdateTime { get; set; }
        TimeSpan TotalAppTime   { get; set; }
        void     StartTimer();
        void     StopTimer();
        void     ChangeInterval(int intervalInSeconds);
    }
}
