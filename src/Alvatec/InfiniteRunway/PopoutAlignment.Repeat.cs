namespace Alvatec.InfiniteRunway
{
    /// <summary>Alignment of a popout list relative to the edges of the screen</summary>
    public enum PopoutAlignment
    {
        /// <summary>Aligned to the left border with padding</summary>
        Left,
        /// <summary>Aligned to the right border with padding</summary>
        Right
    }
}
