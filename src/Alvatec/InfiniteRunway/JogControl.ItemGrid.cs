using System;
using Microsoft.Xna.Framework;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// How a jog control takes taps: a tap that browses to the next item, or a press of the button.
    /// </summary>
    public enum JogStyle
    {
        SingleButtonPress,
        MultiButtonPress,
        SingleTapBrowse,
        MultiTapBrowse,
    }

    /// <summary>
    /// A control's Visibility value while it is shown.
    /// </summary>
    public static class JogFlyoutVisibility
    {
        public const bool Visible = true;
    }

    public enum MouseButton
    {
        Left,
    }

    /// <summary>
    /// A short animation played on a control (a click flash); the default value is none.
    /// </summary>
    public struct ControlAnimation
    {
        public float Duration;
        public DateTime Started;

        public bool IsDefault => Duration == 0;

        public void Start()
        {
            Started = DateTime.UtcNow;
        }
    }

    /// <summary>
    /// The jog control's item grid: rows are the items, the columns of a row are its children (or
    /// the item alone). GetItem counts from the current row and column.
    /// </summary>
    public partial class JogControl
    {
        public event EventHandler<TouchActionEventArgs> DoubleClick;

        private JogStyle jogStyle;
        private bool enableSingleTapBrowse;
        private bool enableDoubleTapEvent;
        private ControlAnimation animationPlayer;
        private CheckBox checkBox = new CheckBox();
        private MouseButton mouseButton;

        private TouchActionEventArgs eventArgs = new TouchActionEventArgs();
        private TouchActionEventArgs popupCloseEventArgs = new TouchActionEventArgs();
        private TouchActionEventArgs fingerDownEventArgs = new TouchActionEventArgs();

        private Rectangle targetBounds;
        private Rectangle framingRectangleTop;
        private Rectangle framingRectangleBottom;
        private int x, y, width, height;

        protected Color jogItemFlyoutColor = Theme.LightBlueColor;
        protected Color preferredFlyoutForeground = Color.White;
        protected Color outlineFlyoutColor = Theme.OrangeColor;
        private Color[] colorScheme = { Theme.DarkBlueColor };

        public bool ShowButtonPopup { get; set; }
        public bool EnableButtonLongPress { get; set; }
        public bool PrintShadows { get; set; }

        protected bool Disabled => !Enabled;
        protected bool VisibilityHidden => !Visibility;
        protected Rectangle AbsoluteBounds => TransformedBounds;
        protected object Value => GetBindingValue();
        protected RenderingContext RenderingContext => Alvatec.Framework.RenderingContext.Instance;

        private new int X => (int)base.X;
        private new int Y => (int)base.Y;
        private new int Height => (int)base.Height;
        private int sizeX => Bounds.Width;
        private int sizeY => Bounds.Height;
        private float currentFlyoutAlpha => currentAlpha;

        /// <summary>
        /// The item rowOffset rows and columnOffset columns from the current one, or null.
        /// </summary>
        protected JogControlItem GetItem(int rowOffset, int columnOffset)
        {
            int row = currentRow + rowOffset;
            int column = currentColumn + columnOffset;
            if (items == null || row < 0 || row >= items.Count || column < 0)
                return null;
            var item = items[row];
            if (item.Children == null || item.Children.Count == 0)
                return column == 0 ? item : null;
            return column < item.Children.Count ? item.Children[column] : null;
        }

        protected int GetCount()
        {
            return items == null ? 0 : items.Count;
        }

        protected int? GetSelectedIndex()
        {
            return IndexOf(selectedItem);
        }

        protected int? GetHoveredIndex()
        {
            return IndexOf(hoveredItem);
        }

        /// <summary>
        /// The item's place among the items counted from 1 (the last is GetCount()), or null.
        /// </summary>
        private int? IndexOf(JogControlItem item)
        {
            int index = items == null ? -1 : items.IndexOf(item);
            return index < 0 ? (int?)null : index + 1;
        }

        /// <summary>
        /// The current item is drawn at the flyout's opacity, the others dimmer.
        /// </summary>
        protected virtual void ApplyEffect(RenderingContext context, int row, int column)
        {
            context.Opacity = row == currentRow && column == currentColumn ? currentFlyoutAlpha : currentFlyoutAlpha * 0.8f;
        }

        /// <summary>
        /// A tap on the button; the release that follows raises Clicked.
        /// </summary>
        protected virtual void OnFingerClicked(TouchActionEventArgs e)
        {
        }

        /// <summary>
        /// Each frame's update brings the control's value up to date (OnValueUpdated).
        /// </summary>
        protected virtual void UpdateValue()
        {
            OnValueUpdated();
        }
    }
}
