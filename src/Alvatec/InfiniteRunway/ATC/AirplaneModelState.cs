namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>State of a networked controller's plane model</summary>
    public enum AirplaneModelState
    {
        /// <summary>Not loaded</summary>
        NotLoaded,
        /// <summary>Pending evaluation</summary>
        PendingLoad,
        /// <summary>Available</summary>
        Available,
        /// <summary>Pending download</summary>
        Downloading,
        /// <summary>Loading (after download)</summary>
        Loading,
        /// <summary>Unavailable</summary>
        Unavailable,
    }
}
