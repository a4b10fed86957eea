namespace Alvatec.InfiniteRunway
{
    /// <summary>Alignment of a view in a jog control</summary>
    public enum JogAlignment
    {
        /// <summary>Aligned in the middle of the control</summary>
        Top,
        /// <summary>Aligned on the left side of the control</summary>
        Left,
        /// <summary>Aligned on the right side of the control</summary>
        Right,
    }
}
