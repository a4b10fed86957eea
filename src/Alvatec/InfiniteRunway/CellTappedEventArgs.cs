using System;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A row of a data grid was tapped.
    /// </summary>
    public class CellTappedEventArgs : EventArgs
    {
        public object Item { get; set; }
        public int ColumnIndex { get; set; }
        public Microsoft.Xna.Framework.Rectangle Bounds { get; set; }
    }
}
