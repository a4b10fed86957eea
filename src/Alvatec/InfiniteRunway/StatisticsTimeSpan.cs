/*
 * Time windows for statistics: all time, month, week or today.
 */
namespace Alvatec.InfiniteRunway
{
    public enum StatisticsTimeSpan
    {
        AllTime,
        ThisMonth,
        ThisWeek,
        Today
    }
}
