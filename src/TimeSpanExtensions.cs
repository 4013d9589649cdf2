using System;
using UnityEngine;

public static class TimeSpanExtensions
{
    /// <summary>
    /// Gives minutes:seconds:hundredths rounded to the nearest hundredth; hours are dropped, and
    /// 995 ms or more carries into the seconds, e.g. 1:05.996 shows 01:06:00.
    /// </summary>
    public static string GetRacingTime(this TimeSpan timeSpan)
    {
        timeSpan = TimeSpan.FromTicks((long)Math.Round(timeSpan.Ticks / 100000.0) * 100000);
        return string.Format("{0:00}:{1:00}:{2:00}", timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds / 10);
    }
}
