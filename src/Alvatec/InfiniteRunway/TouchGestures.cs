using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A finger dragged from where it pressed to where it is now.
    /// </summary>
    public class DragGesture
    {
        public Point PressedPosition;
        public Point MovedPosition;
    }

    /// <summary>
    /// A finger pressed and released at one place.
    /// </summary>
    public class ClickGesture
    {
        public Point Position;
    }

    public partial class TouchActionEventArgs
    {
        /// <summary>
        /// The gesture the finger made so far (a DragGesture or a ClickGesture), or null.
        /// </summary>
        public object Gesture { get; set; }

        /// <summary>
        /// Taps in a row that ended in this event: 1 for a single tap, 2 for a double tap.
        /// </summary>
        public int TimesFingerDown { get; set; } = 1;

        public bool UpdateVisual { get; set; } = true;

        public bool HaltTouchPropagation { get; set; }

        public bool EventHalted => HaltTouchPropagation;

        /// <summary>
        /// Takes over everything another event says, so a control can replay it.
        /// </summary>
        public void Set(TouchActionEventArgs e)
        {
            ID = e.ID;
            Index = e.Index;
            State = e.State;
            Position = e.Position;
            PreviousPosition = e.PreviousPosition;
            Action = e.Action;
            Handled = e.Handled;
            Order = e.Order;
            Gesture = e.Gesture;
            TimesFingerDown = e.TimesFingerDown;
            UpdateVisual = e.UpdateVisual;
            HaltTouchPropagation = e.HaltTouchPropagation;
        }
    }

    public partial struct TouchInput
    {
        /// <summary>
        /// Whether the click ended on the control.
        /// </summary>
        public static bool WasItemClicked(UIControl control, ClickGesture gesture)
        {
            return gesture != null && control.HitTest(new Vector2(gesture.Position.X, gesture.Position.Y));
        }
    }
}
