namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Defines the different column types.
    /// </summary>
    public enum ColumnType
    {
        /// <summary>
        /// Waypoint name
        /// </summary>
        WPT,
        /// <summary>
        /// Direction to travel
        /// </summary>
        DTK,
        /// <summary>
        /// Distance to target
        /// </summary>
        DST,
        /// <summary>
        /// Cumulative distance to target
        /// </summary>
        CUMDST,
        /// <summary>
        /// Estimated time enroute to the target
        /// </summary>
        ETE,
        /// <summary>
        /// Cumulative estimated time enroute to the target
        /// </summary>
        CUMETE,
        /// <summary>
        /// Altitude of the target
        /// </summary>
        Altitude
    }
}
