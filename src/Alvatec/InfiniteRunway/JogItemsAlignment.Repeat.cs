namespace Alvatec.InfiniteRunway
{
    /// <summary>Alignment of items in a jog control</summary>
    public enum JogItemsAlignment
    {
        /// <summary>Items are horizontally aligned</summary>
        Horizontal,
        /// <summary>Items are arranged in a vertical list</summary>
        Vertical
    }
}
