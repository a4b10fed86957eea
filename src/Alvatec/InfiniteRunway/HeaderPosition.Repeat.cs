namespace Alvatec.InfiniteRunway
{
    /// <summary>Describes the location of a header relative to a tableview</summary>
    public enum HeaderPosition
    {
        /// <summary>Top of the tableview</summary>
        Top,
        /// <summary>Bottom of the tableview</summary>
        Bottom,
    }
}
