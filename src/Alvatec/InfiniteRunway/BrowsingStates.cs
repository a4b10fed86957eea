namespace Alvatec.InfiniteRunway {
    /// <summary>
    /// Identifies a browsing state.
    /// </summary>
    public enum BrowsingStates {
        /// <summary>
        /// The values are numbered by position from zero, so reordering them changes their numbers.
        /// </summary>
        Facade,
        Face,
        TileY,
        TileX
    }
}
