using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The fingers on the screen this frame. On the desktop the left mouse button is finger 0.
    /// </summary>
    public class TouchLayer
    {
        public static TouchLayer Instance = new TouchLayer();

        private List<TouchActionEventArgs> touchEvents = new List<TouchActionEventArgs>();
        private TouchActionEventArgs mouseTouch;

        /// <summary>
        /// Reads the mouse once a frame: a press, each frame held (a move), then a release.
        /// </summary>
        public void Update()
        {
            MouseState mouse = Mouse.GetState();
            SetFinger(mouse.LeftButton == ButtonState.Pressed, new Vector2(mouse.X, mouse.Y));
        }

        /// <summary>
        /// Finger 0 is down or up at the given point; released touches leave on the next call.
        /// </summary>
        public void SetFinger(bool down, Vector2 position)
        {
            touchEvents.RemoveAll(t => t.State == TouchLocationState.Released);
            if (mouseTouch != null && mouseTouch.State == TouchLocationState.Released)
                mouseTouch = null;

            if (down)
            {
                if (mouseTouch == null)
                {
                    mouseTouch = new TouchActionEventArgs(0, TouchLocationState.Pressed, position, position);
                    touchEvents.Add(mouseTouch);
                }
                else
                {
                    mouseTouch.State = TouchLocationState.Moved;
                    mouseTouch.PreviousPosition = mouseTouch.Position;
                    mouseTouch.Position = position;
                }
            }
            else if (mouseTouch != null)
            {
                mouseTouch.State = TouchLocationState.Released;
                mouseTouch.PreviousPosition = mouseTouch.Position;
                mouseTouch.Position = position;
            }
        }

        public List<TouchActionEventArgs> ListTouchEvents()
        {
            return new List<TouchActionEventArgs>(touchEvents);
        }

        /// <summary>
        /// A touch held by a control that captured input keeps going across a page change.
        /// </summary>
        public bool AreTouchesPersistent(TouchActionEventArgs touchEvent)
        {
            return UIControl.CapturedInputControl != null;
        }

        public void ReleaseTouchEvent(TouchActionEventArgs touchEvent)
        {
            touchEvents.Remove(touchEvent);
            if (touchEvent == mouseTouch)
                mouseTouch = null;
        }
    }
}
