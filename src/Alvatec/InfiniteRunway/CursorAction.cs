namespace Alvatec.InfiniteRunway {
    /// <summary>
    /// Represents a type of mouse interaction activity.
    /// </summary>
    public enum CursorAction {
        /// <summary>
        /// Represents a selection.
        /// </summary>
        Select,
        /// <summary>
        /// Represents a manipulation.
        /// </summary>
        Manipulate
    }
}
