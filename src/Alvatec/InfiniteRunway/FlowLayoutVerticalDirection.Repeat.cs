namespace Alvatec.InfiniteRunway
{
    /// <summary>Vertical direction to place objects when laying them out inside of a flow panel</summary>
    public enum FlowLayoutVerticalDirection
    {
        /// <summary>Down</summary>
        Down,
        /// <summary>Up</summary>
        Up,
    }
}
