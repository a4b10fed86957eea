namespace Alvatec.InfiniteRunway
{
    /// <summary>The result of the user interacting with a message box</summary>
    public enum MessageBoxResult
    {
        /// <summary>
        /// OK is 0, so an unassigned result reads as OK, not Cancel.
        /// </summary>
        OK,
        Cancel,
        Yes,
        No
    }
}
