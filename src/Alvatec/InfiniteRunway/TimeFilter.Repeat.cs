namespace Alvatec.InfiniteRunway
{
    /// <summary>Time filters for selecting all-time, month, week, or day</summary>
    public enum TimeFilter
    {
        /// <summary>
        /// AllTime is 0, so an unassigned filter selects AllTime rather than Day.
        /// </summary>
        AllTime,
        Month,
        Week,
        Day
    }
}
