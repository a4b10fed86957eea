using System;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A row of a data grid was tapped.
    /// </summary>
    public class CellTappedEventArgs : EventArgs
    {
    }
}
