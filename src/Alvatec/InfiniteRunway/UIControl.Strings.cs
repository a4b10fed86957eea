using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Controls as pages written in code name them: texts given by their key, an internal name,
    /// corner radii, the pressed event, a grid's list of controls.
    /// </summary>
    public partial class UIControl
    {
        /// <summary>
        /// The bounds as drawn: controls are drawn untransformed, so these are the bounds.
        /// </summary>
        protected ref Rectangle transformedBounds => ref bounds;
    }

    public partial class Button
    {
        public string StringID { set { Text = PageBase.Localizer.Instance.GetString(value); } }

        public string InternalStringID { set { Name = value; } }

        public int CornerRadius { set { RoundedCornerRadius = value; RoundedCorners = true; } }

        public event EventHandler Pressed { add { ButtonClicked += value; } remove { ButtonClicked -= value; } }

        public Color IconColor { set { ForegroundColor = value; } }

        public Color EnabledForegroundColor { set { ForegroundColor = value; } }

        /// <summary>
        /// Whether Enter presses the button.
        /// </summary>
        public bool IsDefault { get; set; }

        public event EventHandler Click { add { ButtonClicked += value; } remove { ButtonClicked -= value; } }
    }

    public partial class TextBlock
    {
        public string StringID { set { Text = PageBase.Localizer.Instance.GetString(value); } }

        public int CornerRadius { get; set; }

        /// <summary>
        /// When the text was last marked new; null when it is not.
        /// </summary>
        public DateTime? FrameTime { get; set; }

        /// <summary>
        /// Whether the text takes the room it needs, and where it is moved to when laid out.
        /// </summary>
        public bool ExpandSpace { get; set; }

        public Matrix LayoutTransform { get; set; }
    }

    public partial class Grid
    {
        /// <summary>
        /// The grid's controls; one added takes the first cell.
        /// </summary>
        public GridControls Controls { get { return new GridControls(this); } }

        public struct GridControls
        {
            readonly Grid grid;

            internal GridControls(Grid grid)
            {
                this.grid = grid;
            }

            public void Add(UIControl control)
            {
                grid.AddChild(0, 0, control);
            }
        }
    }

    public partial class DataGrid
    {
        public event EventHandler ItemSelected { add { SelectedIndexChanged += value; } remove { SelectedIndexChanged -= value; } }

        public bool IsTouching => FingerDown;

        /// <summary>
        /// The rows don't fling, so there is no scrolling to stop.
        /// </summary>
        public void CancelScrolling()
        {
        }

        public object GetItemAt(int index)
        {
            UpdateSource();
            return internalList[index];
        }
    }
}
