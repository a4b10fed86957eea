/*
 * Turns minute counts and elapsed times into localized text from AppResources, and clamps a day
 * number to the length of its month. GetTimeString reads a minute total, and
 * GetTimeDifferenceString measures from local now. The Utc variants measure from UtcNow; the
 * two-argument one also covers future times and chooses between ago/in phrases and bare durations.
 * Each difference method checks the largest unit first and returns at the first match.
 */
using System;
using Alvatec.InfiniteRunway.Resources;

namespace Alvatec.InfiniteRunway
{
    public class TimeUtils
    {
        /// <summary>
        /// Milliseconds of a running clock, the time base of the timed interpolators.
        /// </summary>
        public static int CurrentTicks { get { return Environment.TickCount; } }

        /// <summary>
        /// The input is a count of minutes, and anything that truncates to 0, such as 0.9, returns
        /// "-". For 125.7, the floor 125 splits into 2 hours and 5 minutes, giving the Time_Hours
        /// text for 2, then 5 and the short minute unit.
        /// </summary>
        public static string GetTimeString(double time)
        {
            if ((int)(time) == 0)
            {
                return "-";
            }

            int hours = (int)(Math.Floor(time) / 60);
            int mins = (int)(Math.Floor(time) % 60);
            string mStr;
            // The minute unit depends only on whether an hour part is shown: the full word when
            // hours is 0, the short form otherwise. A minute count of 1 picks the same resources.
            if (mins == 1)
            {
                if (hours == 0)
                {
                    mStr = AppResources.Time_Minute;
                }
                else
                {
                    mStr = AppResources.Time_MinuteShortForm;
                }
            }
            else
            {
                if (hours == 0)
                {
                    mStr = AppResources.Time_Minute;
                }
                else
                {
                    mStr = AppResources.Time_MinuteShortForm;
                }
            }

            // One hour uses the plain Time_Hour word, zero hours leaves the hour part out, and any
            // other count goes through the Time_Hours format string.
            if (hours == 1)
            {
                return string.Format("{0} {1}, {2} {3}", hours, AppResources.Time_Hour, mins, mStr);
            }
            else if (hours == 0)
            {
                return string.Format("{0} {1}", mins, mStr);
            }
            else
            {
                return string.Format("{0}, {1} {2}", string.Format(AppResources.Time_Hours, hours), mins, mStr);
            }
        }

        /// <summary>
        /// Years are counted as 365-day blocks and truncated, so 500 days gives the one-year text
        /// and 800 days gives the years text with 2. A span between one and two days gives the
        /// yesterday text.
        /// </summary>
        public static string GetTimeDifferenceString(DateTime time)
        {
            var timeDifference = DateTime.Now - time;
            if (timeDifference.TotalDays > 365)
            {
                if (timeDifference.TotalDays < (365 * 2))
                {
                    return AppResources.Time_1YearAgo;
                }
                else
                {
                    return string.Format(AppResources.Time_YearsAgo, (int)(timeDifference.TotalDays / 365));
                }
            }
            if (timeDifference.TotalDays > 1)
            {
                if (timeDifference.TotalDays < 2)
                {
                    return AppResources.Time_Yesterday;
                }
                else
                {
                    return string.Format(AppResources.Time_DaysAgo, (int)timeDifference.TotalDays);
                }
            }
            // Past the day checks the span is at most one day, so the Hours and Minutes components
            // serve as the full amount. For example, 2 hours 45 minutes gives the hours text with
            // 2.
            if (timeDifference.Hours < 1)
            {
                if (timeDifference.Minutes < 1)
                {
                    return AppResources.Time_LessThanAMinuteAgo;
                }
                else if (timeDifference.Minutes == 1)
                {
                    return AppResources.Time_1MinuteAgo;
                }
                else
                {
                    return string.Format(AppResources.Time_MinutesAgo, timeDifference.Minutes);
                }
            }
            else if (timeDifference.Hours < 2)
            {
                return AppResources.Time_1HourAgo;
            }
            else
            {
                return string.Format(AppResources.Time_HoursAgo, timeDifference.Hours);
            }
        }

        public static string GetTimeDifferenceStringUtc(DateTime time)
        {
            // Uses the ago/in phrasing.
            return GetTimeDifferenceStringUtc(time, true);
        }

        /// <summary>
        /// When includeAgo is false, the bare duration strings are used. The tomorrow, yesterday,
        /// under-a-minute-ahead and one-minute-ahead texts are the same either way. DateTime
        /// subtraction ignores Kind, so time is expected to be in UTC.
        /// </summary>
        public static string GetTimeDifferenceStringUtc(DateTime time, Boolean includeAgo)
        {
            var timeDifference = DateTime.UtcNow - time;

            // A negative span means time lies in the future, so magnitudes come from Math.Abs. For
            // example, 3.5 days ahead gives Time_InDays with 3. At 90 minutes ahead, Hours is -1,
            // and its absolute value 1 picks the in-one-hour text.
            if (timeDifference.TotalDays < 0)
            {
                if (Math.Abs(timeDifference.TotalDays) > 1)
                {
                    if (Math.Abs(timeDifference.TotalDays) < 2)
                    {
                        return AppResources.Time_Tomorrow;
                    }
                    else
                    {
                        if (!includeAgo)
                        {
                            return string.Format(AppResources.Time_Days, (int)Math.Abs(timeDifference.TotalDays));
                        }
                        else
                        {
                            return string.Format(AppResources.Time_InDays, (int)Math.Abs(timeDifference.TotalDays));
                        }
                    }
                }
                // Reached only for future times within one day, where the Hours and Minutes
                // components carry the whole span.
                if (Math.Abs(timeDifference.Hours) < 1)
                {
                    if (Math.Abs(timeDifference.Minutes) < 1)
                    {
                        return AppResources.Time_InLessThanAMinute;
                    }
                    else if (Math.Abs(timeDifference.Minutes) == 1)
                    {
                        return AppResources.Time_In1Minute;
                    }
                    else
                    {
                        if (!includeAgo)
                        {
                            return string.Format(AppResources.Time_Minutes, Math.Abs(timeDifference.Minutes));
                        }
                        else
                        {
                            return string.Format(AppResources.Time_InMinutes, Math.Abs(timeDifference.Minutes));
                        }
                    }
                }
                else if (Math.Abs(timeDifference.Hours) < 2)
                {
                    if (!includeAgo)
                    {
                        return AppResources.Time_1Hour;
                    }
                    else
                    {
                        return AppResources.Time_In1Hour;
                    }
                }
                else
                {
                    if (!includeAgo)
                    {
                        return string.Format(AppResources.Time_Hours, Math.Abs(timeDifference.Hours));
                    }
                    else
                    {
                        return string.Format(AppResources.Time_InHours, Math.Abs(timeDifference.Hours));
                    }
                }
            }

            // From here the span is zero or positive and follows the same steps as
            // GetTimeDifferenceString, except that years are not grouped, so 400 days gives the
            // days text with 400.
            if (timeDifference.TotalDays > 1)
            {
                if (timeDifference.TotalDays < 2)
                {
                    return AppResources.Time_Yesterday;
                }
                else
                {
                    if (!includeAgo)
                    {
                        return string.Format(AppResources.Time_Days, (int)timeDifference.TotalDays);
                    }
                    else
                    {
                        return string.Format(AppResources.Time_DaysAgo, (int)timeDifference.TotalDays);
                    }
                }
            }
            if (timeDifference.Hours < 1)
            {
                if (timeDifference.Minutes < 1)
                {
                    if (!includeAgo)
                    {
                        return AppResources.Time_LessThanAMinute;
                    }
                    else
                    {
                        return AppResources.Time_LessThanAMinuteAgo;
                    }
                }
                else if (timeDifference.Minutes == 1)
                {
                    if (!includeAgo)
                    {
                        return AppResources.Time_1Minute;
                    }
                    else
                    {
                        return AppResources.Time_1MinuteAgo;
                    }
                }
                else
                {
                    if (!includeAgo)
                    {
                        return string.Format(AppResources.Time_Minutes, timeDifference.Minutes);
                    }
                    else
                    {
                        return string.Format(AppResources.Time_MinutesAgo, timeDifference.Minutes);
                    }
                }
            }
            else if (timeDifference.Hours < 2)
            {
                if (!includeAgo)
                {
                    return AppResources.Time_1Hour;
                }
                else
                {
                    return AppResources.Time_1HourAgo;
                }
            }
            else
            {
                if (!includeAgo)
                {
                    return string.Format(AppResources.Time_Hours, Math.Abs(timeDifference.Hours));
                }
                else
                {
                    return string.Format(AppResources.Time_HoursAgo, Math.Abs(timeDifference.Hours));
                }
            }
        }

        public static string GetShortTimeDifferenceStringUtc(DateTime time)
        {
            // Any time before the year 2000, DateTime.MinValue included, gives "---".
            if (time.Year < 2000)
                return "---";

            TimeSpan timeDifference = DateTime.UtcNow - time;
            // Only the Hours and Minutes components are read, so whole days don't show. For
            // example, 45 minutes gives 45 with the short minute unit, and 1 hour 20 minutes gives
            // 1 with the short hour unit. A span of 1 day 3 hours gives 3 with the plural short
            // unit.
            if (timeDifference.Hours < 1)
            {
                return string.Format("{0}{1}", timeDifference.Minutes, AppResources.Time_MinuteShortForm);
            }
            else if (timeDifference.Hours < 2)
            {
                return string.Format("{0}{1}", timeDifference.Hours, AppResources.Time_HourShortForm);
            }
            else
            {
                return string.Format("{0}{1}", timeDifference.Hours, AppResources.Time_HoursShortForm);
            }
        }

        /// <summary>
        /// Clamps a day to the length of its month, so day 31 in February 2023 becomes 28 and in
        /// February 2024 becomes 29. Days at or below the month length, 0 and negatives included,
        /// are returned unchanged. DateTime.DaysInMonth throws for a month outside 1 to 12 or a
        /// year outside 1 to 9999.
        /// </summary>
        public static int CheckDateIntegrity(int year, int month, int day)
        {
            int daysInMonth = DateTime.DaysInMonth(year, month);
            if (day > daysInMonth)
            {
                return daysInMonth;
            }
            return day;
        }
    }
}
