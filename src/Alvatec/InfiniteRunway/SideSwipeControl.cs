/*
 * An invisible touch strip that raises LeftSwipe or RightSwipe while a moving finger is past its
 * left or right edge. Press does nothing and Render draws nothing; movement inside the bounds sets
 * the hover flag and a release inside clears it.
 */
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using System;
using System.Linq;

namespace Alvatec.InfiniteRunway
{
    public class SideSwipeControl : UIControl
    {
        public event EventHandler LeftSwipe;
        public event EventHandler RightSwipe;

        public override void Render(RenderingContext context)
        {
        }

        internal override void OnFingerPressed(TouchActionEventArgs e)
        {
        }


        internal override void OnFingerReleased(TouchActionEventArgs e)
        {
            e.Handled = true;
            var rect = GetBounds();

            var point = TranslatePointToLocal(e.Location);
            var oldIsMouseOver = IsMouseOver;
            // A release outside the bounds leaves the hover flag as it was.
            if (rect.Contains((int)point.X, (int)point.Y))
            {
                IsMouseOver = false;
            }

            if (IsMouseOver != oldIsMouseOver)
                OnMouseOverChanged();
        }

        internal override void OnFingerMoved(TouchActionEventArgs e)
        {
            e.Handled = true;
            var rect = GetBounds();

            var point = TranslatePointToLocal(e.Location);
            var oldIsMouseOver = IsMouseOver;
            if (rect.Contains((int)point.X, (int)point.Y))
            {
                IsMouseOver = true;
            }

            // Checked on every move with no latch, so a drag held beyond an edge raises the event
            // again on each move; the event arguments are null.
            if (point.X < rect.Left)
            {
                if(LeftSwipe!=null)
                    LeftSwipe(this, null);
            }
            else if(point.X>rect.Right)
            {
                if(RightSwipe!=null)
                    RightSwipe(this, null);
            }

            if (IsMouseOver != oldIsMouseOver)
                OnMouseOverChanged();
        }
    }
}
