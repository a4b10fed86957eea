namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Provides a simple way to provide a time frame filter for queries to check current game session stats
    /// </summary>
    public enum TimeFilter
    {
        /// <summary>
        /// Get all stats filtered by users
        /// </summary>
        AllTime,

        /// <summary>
        /// Get stats from the last month filtered by users
        /// </summary>
        Month,

        /// <summary>
        /// Get stats from the last week filtered by users
        /// </summary>
        Week,

        /// <summary>
        /// Get stats from the last day filtered by users
        /// </summary>
        Day,
    }
}
