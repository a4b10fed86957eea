/*
 * Scrolls content vertically inside clipped bounds by setting the child's TransformY to minus
 * ScrollOffset. A finger move changes ScrollOffset directly and records that move as a speed.
 * Update keeps applying the speed, scaled to the frame time and decaying, then clamps the offset
 * to between 0 and TotalHeight minus the viewer's height and stops the motion at either end.
 * Changes to the offset or the item height only mark the state dirty; the next Update applies the
 * clamp, moves the child and raises Scrolling when the offset differs from the last one it
 * reported.
 */
using System;
using Alvatec.Framework;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Linq;
using Microsoft.Xna.Framework.Input.Touch;

namespace Alvatec.InfiniteRunway
{
    public partial class ScrollViewer : Canvas
    {
        /// <summary>
        /// In OnBoundsChanged, itemHeight minus the viewer height is the lowest offset allowed,
        /// unless OverrideToTop is set.
        /// </summary>
        private int itemHeight;

        /// <summary>
        /// Pixels of content scrolled above the top edge; 0 shows the top of the content.
        /// </summary>
        private float scrollOffset;

        private UIControl child;

        private float totalHeight;

        /// <summary>
        /// Finger Y from the previous touch event. It is null between touches, so the first move
        /// after a press only records a position.
        /// </summary>
        private float? lastPosition;

        /// <summary>
        /// Starts true, so the first Update clamps the offset and places the child.
        /// </summary>
        private bool scrollDirty = true;

        /// <summary>
        /// Starts with an empty handler, so raising it needs no null check.
        /// </summary>
        public event EventHandler Scrolling = delegate { };
        public bool OverrideToTop;
        public UI.StyleSheet.NamedBrushAssociation BorderBrush { get; set; }
        float lastOffset;
        /// <summary>
        /// Pixels per sixtieth of a second. A positive value raises the offset and moves the
        /// content up.
        /// </summary>
        float scrollingSpeed = 0;
        float lastScrollOffset = 0;
        /// <summary>
        /// Bounds the speed taken from a single finger move, in either direction.
        /// </summary>
        private float MaxScrollingSpeed;
        public ScrollViewer() : base()
        {
            ClipToBounds = true;
            MaxScrollingSpeed = 8000f;
        }

        public int ItemHeight
        {
            set
            {
                if (this.itemHeight == value)
                {
                    return;
                }

                this.itemHeight = value;
                this.scrollDirty = true;
            }
        }

        /// <summary>
        /// The setter does not clamp; an offset beyond the ends stays until the next Update
        /// corrects it.
        /// </summary>
        public float ScrollOffset
        {
            get
            {
                return scrollOffset;
            }
            set
            {
                if (value == scrollOffset)
                {
                    return;
                }

                scrollOffset = value;
                this.scrollDirty = true;
            }
        }

        public UIControl Child
        {
            get
            {
                return child;
            }
            private set
            {
                child = value;
            }
        }

        /// <summary>
        /// Content height, used as the upper limit for the offset: for example, 1000 high in a
        /// 400-high viewer allows offsets up to 600.
        /// </summary>
        public float TotalHeight
        {
            get
            {
                return totalHeight;
            }
            set
            {
                if (totalHeight == value)
                {
                    return;
                }

                this.totalHeight = value;
                RequestUpdateForPresentation();
            }
        }

        /// <summary>
        /// The control is pinned to the top edge with the viewer's relative width. Child holds the
        /// last control added, and only that control is moved by the scroll.
        /// </summary>
        public override void AddChild(UIControl control)
        {
            base.AddChild(control);
            control.SetRelativeBounds(0, 0, 1, 0);
            control.AlignTop(0);
            control.ObserverActionResult = false;
            Child = control;
        }

        public override void Render(RenderingContext context)
        {
            lastScrollOffset = scrollOffset;
            // The transform and the clip are pushed in this order and popped in reverse after the
            // base class renders the children.
            context.PushTransform(TotalTransform);
            context.PushClip(Bounds);
            base.Render(context);
            context.Pop();
            context.Pop();
        }

        protected override void OnBoundsChanged()
        {
            // Limits the offset to at least itemHeight minus the height (or minus the height alone
            // with OverrideToTop), then to at most TotalHeight minus the height.
            this.ScrollOffset = Math.Max(this.ScrollOffset, (this.OverrideToTop ? 0 : (float)this.itemHeight) - Bounds.Height);
            if (this.ScrollOffset > this.TotalHeight - Bounds.Height)
            {
                this.ScrollOffset = this.TotalHeight - Bounds.Height;
            }
            base.OnBoundsChanged();
            // The content keeps the viewer's width and its place, moved by the scroll.
            if (Child != null)
                Child.Bounds = new Rectangle(Bounds.X, Bounds.Y + (int)Child.TransformY, Bounds.Width, Child.Bounds.Height);
        }

        public override void Update(float p)
        {
            base.Update(p);
            if (scrollingSpeed != 0)
            {
                // Applied once per Update call; the motion stops once the speed drops below half a
                // pixel.
                scrollingSpeed *= .9999f;
                if ((float)Math.Abs(scrollingSpeed) < .5f)
                {
                    scrollingSpeed = 0;
                }
                // Scales the speed to the frame time: at 60 frames a second p is 1/60 and the
                // factor is 1, while at 30 frames a second the factor is 2.
                this.ScrollOffset = this.ScrollOffset + scrollingSpeed * (p / (1f / 60f));
                scrollDirty = true;
            }
            if (scrollingSpeed > 300f && Debugger.IsAttached)
            {
                Debugger.Break();
            }
            if (scrollDirty)
            {
                // The upper limit is checked before the lower one, so when the content is shorter
                // than the viewer the offset ends at 0. For example, TotalHeight 300 in a 400-high
                // viewer first gives -100, then 0.
                if (ScrollOffset > TotalHeight - Bounds.Height)
                {
                    ScrollOffset = TotalHeight - Bounds.Height;
                    scrollingSpeed = 0;
                }

                if (ScrollOffset < 0)
                {
                    ScrollOffset = 0;
                    scrollingSpeed = 0;
                }
                // A viewer that draws its own content (GroupedListBox, GroupFlowLayoutControl) has no child to move.
                if (Child != null)
                {
                    Child.TransformX = 0;
                    Child.TransformY = -ScrollOffset;
                }
                RequestUpdateForPresentation();
                // Scrolling is raised only when the offset differs from the value it was last
                // raised for.
                if(lastOffset != this.ScrollOffset)
                {
                    lastOffset = this.ScrollOffset;
                    this.OnScrollingChanged((int)this.ScrollOffset);
                }
                scrollDirty = false;
            }
        }

        internal override void OnFingerMoved(TouchActionEventArgs e)
        {
            float y = e.Position.Y;
            if (lastPosition == null)
            {
                lastPosition = y;
                return;
            }

            // The previous Y minus the current Y, so a finger moving up 20 pixels raises the
            // offset by 20. When scrolling is disabled the move counts as 0, and the speed becomes
            // 0 too.
            var moved = IsScrollEnabled ? lastPosition.Value - y : 0;
            lastPosition = y;
            // Only the speed is clamped; the offset takes the whole move.
            scrollingSpeed = MathHelper.Clamp(moved, -MaxScrollingSpeed, MaxScrollingSpeed);
            this.ScrollOffset = this.ScrollOffset + moved;
            base.OnFingerMoved(e);
        }

        protected virtual void OnScrollingChanged(int scrolloffset)
        {
            Scrolling(this, EventArgs.Empty);
        }

        internal override void OnFingerPressed(TouchActionEventArgs e)
        {
            // A press stops any remaining motion and starts tracking from the press point.
            scrollingSpeed = 0;
            lastPosition = e.Position.Y;
            base.OnFingerPressed(e);
        }
        internal override void OnFingerReleased(TouchActionEventArgs e)
        {
            // The speed from the last move is kept, so Update carries the content on after
            // release.
            lastPosition = null;
            base.OnFingerReleased(e);
        }
    }
}
