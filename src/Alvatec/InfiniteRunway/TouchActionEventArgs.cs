using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// One finger's event as the controls receive it: which finger, its state, where it is and
    /// where it was.
    /// </summary>
    public partial class TouchActionEventArgs : EventArgs
    {
        public int ID { get; set; }
        public int Index { get; set; }
        public TouchLocationState State { get; set; }
        public Vector2 Position { get; set; }
        public Vector2 PreviousPosition { get; set; }
        public TouchAction Action { get; set; }
        public bool Handled { get; set; }
        public int Order { get; set; }
        /// <summary>
        /// The fingers on the screen when the event was raised.
        /// </summary>
        public int FingersDown { get; set; } = 1;

        public Vector2 Location { get { return Position; } }

        /// <summary>
        /// The position from the control's top-left corner, or on the screen for none.
        /// </summary>
        public Vector2 GetPosition(UIControl relativeTo)
        {
            return relativeTo == null ? Position : Position - new Vector2(relativeTo.Bounds.X, relativeTo.Bounds.Y);
        }

        public TouchActionEventArgs()
        {
        }

        public TouchActionEventArgs(TouchAction action)
        {
            Action = action;
        }

        public TouchActionEventArgs(int index, TouchLocationState state, Vector2 position, Vector2 previousPosition)
        {
            ID = index;
            Index = index;
            State = state;
            Position = position;
            PreviousPosition = previousPosition;
        }
    }
}
