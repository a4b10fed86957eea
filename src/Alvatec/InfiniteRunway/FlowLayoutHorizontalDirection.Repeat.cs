namespace Alvatec.InfiniteRunway
{
    /// <summary>Direction to place objects when laying them out inside of a flow panel</summary>
    public enum FlowLayoutHorizontalDirection
    {
        /// <summary>Left to right</summary>
        Left,
        /// <summary>Right to left</summary>
        Right,
    }
}
