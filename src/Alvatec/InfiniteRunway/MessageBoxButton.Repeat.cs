namespace Alvatec.InfiniteRunway
{
    /// <summary>The buttons shown on a message box</summary>
    public enum MessageBoxButton
    {
        /// <summary>
        /// OKCancel is 0, so a field that was never assigned means OKCancel.
        /// </summary>
        OKCancel,
        OK,
        YesNo
    }
}
