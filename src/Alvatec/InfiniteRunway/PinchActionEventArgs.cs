using System;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Two fingers moving apart or together: their positions and the distance between them.
    /// </summary>
    public class PinchActionEventArgs : EventArgs
    {
        public TouchActionEventArgs F1 { get; set; }
        public TouchActionEventArgs F2 { get; set; }
        public int FingerCount { get; set; }

        public Vector2 Position1 { get { return F1.Position; } }
        public Vector2 Position2 { get { return F2.Position; } }
        public float Distance { get { return Vector2.Distance(F1.Position, F2.Position); } }
    }
}
