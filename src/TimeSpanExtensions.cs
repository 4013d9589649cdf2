using System;
using UnityEngine;

public static class TimeSpanExtensions
{
    /// <summary>
    /// Gives minutes:seconds:hundredths; hours are dropped, and 995 ms or more rounds to 100, e.g.
    /// 1:05.996 shows 01:05:100.
    /// </summary>
    public static string GetRacingTime(this TimeSpan timeSpan)
    {
        return string.Format("{0:00}:{1:00}:{2:00}", timeSpan.Minutes, timeSpan.Seconds, Mathf.RoundToInt(timeSpan.Milliseconds / 10f));
    }
}
