/*
 * Gives PageBase a scroll viewer that is created lazily and whose content grid is FullPageGrid.
 * The first read of either Container or FullPageGrid creates the viewer and adds it to the page's
 * Controls. The other partials add settable properties to Slider, ContextMenuEx and Grid and extra
 * names for existing members, mostly forwarding to them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A page laid out in rows: FullPageGrid, scrolled by Container.
    /// </summary>
    public partial class PageBase
    {
        private ScrollViewer container;

        public bool IncludeApplicationBarButton { get; set; }

        public bool IncludeEnhancedMenu { get; set; }

        protected ScrollViewer Container
        {
            get
            {
                // Created and added to Controls only on the first read, so that read decides where
                // the viewer stands in the Controls order; later reads reuse it.
                if (container == null)
                {
                    container = new ScrollViewer { Content = new Grid() };
                    Controls.Add(container);
                }
                return container;
            }
        }

        /// <summary>
        /// Reading FullPageGrid also creates the container if it does not exist yet.
        /// </summary>
        protected Grid FullPageGrid => Container.Content;

        protected static string GetFullMonthString(int month)
        {
            // month is 1-based and the name follows the current culture; values outside 1 to 13
            // throw from GetMonthName.
            return CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(month);
        }
    }

    public partial class ScrollViewer
    {
        /// <summary>
        /// While false a drag doesn't scroll, e.g. while a slider in it is held.
        /// </summary>
        public bool IsScrollEnabled { get; set; } = true;
    }

    public partial class Grid
    {
        public Padding Padding { get; set; }

        /// <summary>
        /// Each setter changes one field of Cell and also sets HasCell; the other Cell fields keep
        /// their values.
        /// </summary>
        public static void SetRow(UIControl control, int row) { control.Cell.Row = row; control.HasCell = true; }
        public static void SetColumn(UIControl control, int column) { control.Cell.Column = column; control.HasCell = true; }
        public static void SetColumnSpan(UIControl control, int span) { control.Cell.ColumnSpan = span; control.HasCell = true; }
    }

    public partial class Slider
    {
        /// <summary>
        /// Handlers added to or removed from SliderChanged go straight to SliderPositionChanged, so
        /// both event names reach the same handlers.
        /// </summary>
        public event EventHandler<SliderPositionChangedEventArgs> SliderChanged { add { SliderPositionChanged += value; } remove { SliderPositionChanged -= value; } }

        /// <summary>
        /// Write-only; sets Ticks.
        /// </summary>
        public int NumberOfTicks { set { Ticks = value; } }

        public float TotalTickValue { get; set; }
        public float WidthInTicks { get; set; }
        public float TickLineWidth { get; set; }
        public bool DisplayTickLabels { get; set; }
        public bool ForceNextSmooth { get; set; }
        public bool ForceEditableAlignment { get; set; }
        public VerticalAlignment VerticalTextAlignment { get; set; }
    }

    public partial class Button
    {
        public List<UIControl> Controls => Children;
        public Vector2 ContentPosition => Position;
        public Rectangle ContentBounds => Bounds;
    }

    public static class ColorEx
    {
        /// <summary>
        /// Text boxes are filled with the theme's secondary button colour and outlined in white.
        /// </summary>
        public static Color TextBoxColor => Theme.SecondaryButtonColor;
        public static Color TextBoxOutlineColor => Color.White;
    }

    public static class RenderingContextFonts
    {
        extension(RenderingContext context)
        {
            // MainFont is the context's current font at the moment it is read.
            public int MainFont => context.CurrentFont;
        }
    }
}

namespace Alvatec.InfiniteRunway.UI
{
    /// <summary>
    /// An entry of a ContextMenuEx picked by its index (Selection).
    /// </summary>
    public class TableButton : Button
    {
    }

    public partial class ContextMenuEx
    {
        /// <summary>
        /// Forwards subscriptions to ItemClicked, in the same way as Slider.SliderChanged.
        /// </summary>
        public event EventHandler ContextMenuItemClicked { add { ItemClicked += value; } remove { ItemClicked -= value; } }

        public List<TableButton> MenuItems { get; } = new List<TableButton>();

        /// <summary>
        /// Another name for SelectedIndex.
        /// </summary>
        public int Selection { get { return SelectedIndex; } set { SelectedIndex = value; } }

        public Size PreffererdButtonSize { get; set; }
        public bool IncludeBackButton { get; set; }
        public bool IncludeSimIndicator { get; set; }
        public bool IncludeSimMenu { get; set; }
        public bool EnableTransition { get; set; }
    }
}
