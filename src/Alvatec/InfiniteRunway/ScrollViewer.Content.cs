using System.Collections.Generic;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A scroll view as a page fills it: the grid that scrolls, and the button kept over it; the
    /// scrolled content by its other names: the content control (an empty one until content
    /// is given, as while the viewer is built), the scroll as a vector (down is negative) and
    /// clipping to the viewer's bounds.
    /// </summary>
    public partial class ScrollViewer
    {
        public OverlayButton OverlayButton { get; set; }

        /// <summary>
        /// A new grid takes the place of the one before.
        /// </summary>
        public Grid Content
        {
            get { return Child as Grid; }
            set
            {
                if (Child != null)
                    RemoveChild(Child);
                AddChild(value);
            }
        }

        private ContainerControl emptyContent;

        public ContainerControl ContentControl
        {
            get { return Child as ContainerControl ?? (emptyContent ??= new ContainerControl()); }
            set { AddChild(value); }
        }

        public Vector2 ScrollVector
        {
            get { return new Vector2(0, -ScrollOffset); }
            set { ScrollOffset = -value.Y; }
        }

        /// <summary>
        /// Whether the viewer scrolls a selected item into view by itself.
        /// </summary>
        public bool AutoHide { get; set; } = true;

        public bool ClipChildren
        {
            get { return ClipToBounds; }
            set { ClipToBounds = value; }
        }
    }

    public partial class ContainerControl
    {
        public List<UIControl> ChildControls => Children;

        public Color BackgroundColor
        {
            get { return Background; }
            set { Background = value; }
        }
    }

    public partial class UIControl
    {
        /// <summary>
        /// Set when a layout places the control, so its bounds come from the layout.
        /// </summary>
        public bool IsAttachedToLayout { get; set; }
    }

    /// <summary>
    /// A line from one point to another, in its parent's coordinates.
    /// </summary>
    public class Line : UIControl
    {
        private Point start;
        private Point end;
        private Color color;

        public Line(Point start, Point end, Color color)
        {
            this.start = start;
            this.end = end;
            this.color = color;
        }

        public override void Render(RenderingContext context)
        {
            context.DrawLine(start.ToVector2(), end.ToVector2(), color);
        }
    }
}
