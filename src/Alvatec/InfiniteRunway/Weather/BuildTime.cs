using System;

namespace Alvatec.InfiniteRunway.Weather
{
    /// <summary>
    /// Writes a time span as hours and minutes, with the days first when the key names days.
    /// </summary>
    public static class BuildTime
    {
        public static string ToText(TimeSpan tm, string key)
        {
            return key.Contains("day") ? string.Format("{0} day {1:hh\\:mm}", tm.Days, tm) : tm.ToString("hh\\:mm");
        }
    }
}
