global using HAlignment = Alvatec.Framework.HorizontalAlignment;
global using VAlignment = Alvatec.Framework.VerticalAlignment;
global using ATCViz = Alvatec.InfiniteRunway.InfiniteRunwayGame;
global using Thickness = Alvatec.InfiniteRunway.Margin;
global using TabControlItem = Alvatec.InfiniteRunway.TabItem;
global using Colors = Alvatec.InfiniteRunway.Theme;
global using Engine = Alvatec.InfiniteRunway.InfiniteRunwayGame;
global using EngineSettings = Alvatec.InfiniteRunway.ApplicationSettings;
using System;
using System.Linq;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Controls built in code in one expression: a control is placed in a grid cell, given
    /// property values by name, and added to its grid, which is returned to add the next.
    /// </summary>
    public partial class UIControl
    {
        public HorizontalAlignment ControlHAlignment { get { return HorizontalAlignment; } set { HorizontalAlignment = value; } }

        public VerticalAlignment ControlVAlignment { get { return VerticalAlignment; } set { VerticalAlignment = value; } }

        public bool IsEnabled { get { return Enabled; } set { Enabled = value; } }

        public int Z { get { return Depth; } set { Depth = value; } }

        public bool Visible { get { return IsVisible; } set { Visibility = value; } }

        public bool IsHidden { get { return !IsVisible; } set { Visibility = !value; } }

        /// <summary>
        /// The controls have no animations of their own: the control takes the fade's last opacity.
        /// </summary>
        public FloatRange OpacityAnimation { set { Opacity = value.To; } }

        public float PositionX { set { Position = new Vector2(value, Bounds.Y); } }

        public float PositionY { set { Position = new Vector2(Bounds.X, value); } }

        public Vector2 AbsolutePosition { get { return new Vector2(ScreenBounds.X, ScreenBounds.Y); } }

        public Size Size { get { return new Size(Bounds.Width, Bounds.Height); } set { Bounds = new Rectangle(Bounds.X, Bounds.Y, (int)value.Width, (int)value.Height); } }

        /// <summary>
        /// The background, null when there is none.
        /// </summary>
        public Color? Fill { get { return Background.A > 0 ? Background : (Color?)null; } set { Background = value ?? Color.Transparent; } }

        /// <summary>
        /// How the control shows its data context: the style it takes and the text it gives.
        /// </summary>
        public DataTemplate DataTemplate { get; set; }

        public void ApplyStyle(Style style)
        {
            style.Apply(this);
        }

        public void ApplyStyle(string name)
        {
            Style.Named[name].Apply(this);
        }

        public void Update()
        {
            Update(0);
        }

        /// <summary>
        /// The grid cell Place gave: column, row and their spans.
        /// </summary>
        internal (int Column, int Row, int ColumnSpan, int RowSpan) Cell = (0, 0, 1, 1);

        /// <summary>
        /// Whether Place gave the control its cell; the grid it is a child of then keeps it there.
        /// </summary>
        internal bool HasCell;

        public event EventHandler<TouchActionEventArgs> MouseDown { add { FingerPressed += value; } remove { FingerPressed -= value; } }

        public event EventHandler<TouchActionEventArgs> MouseUp { add { FingerReleased += value; } remove { FingerReleased -= value; } }

        /// <summary>
        /// A finger that leaves ends as its release.
        /// </summary>
        public event EventHandler<TouchActionEventArgs> MouseLeave { add { FingerReleased += value; } remove { FingerReleased -= value; } }

        private System.Collections.Generic.List<Action> propertyBindings;

        /// <summary>
        /// Sets the property to the value's result on every update, e.g. a colour that follows
        /// the parent's.
        /// </summary>
        internal void BindProperty(Action apply)
        {
            (propertyBindings ??= new System.Collections.Generic.List<Action>()).Add(apply);
        }

        private void ApplyPropertyBindings()
        {
            if (propertyBindings != null)
                foreach (var apply in propertyBindings)
                    apply();
        }
    }

    public partial class Grid
    {
        public const string MarginProperty = "Margin";

        /// <summary>
        /// The grid's one control.
        /// </summary>
        public UIControl PanelContent { set { AddChild(0, 0, value); } }

        /// <summary>
        /// Column widths: "*" shares the rest, "Auto" and a number of pixels are fixed widths
        /// (Auto takes a third of a 600-pixel layout, there being no measuring).
        /// </summary>
        public string[] ColumnWidth
        {
            set { ColumnSizes = value.Select(Length).ToArray(); }
        }

        public string[] RowHeight
        {
            set { RowSizes = value.Select(Length).ToArray(); }
        }

        static double Length(string size)
        {
            return size == "*" ? -1 : size == "Auto" ? 200 : UIUtils.ScaleForCurrentDPI(int.Parse(size));
        }

        /// <summary>
        /// Adds the control in the cell Place gave it.
        /// </summary>
        public Grid Add(UIControl control)
        {
            AddChild(control.Cell.Column, control.Cell.Row, control.Cell.ColumnSpan, control.Cell.RowSpan, control);
            return this;
        }

        public Grid Add(UIControl control, int column = 0, int row = 0)
        {
            return Add(control.Place(column, row));
        }
    }

    public partial class Button
    {
        /// <summary>
        /// The font the label is drawn in.
        /// </summary>
        public DynamicSpriteFont SpriteFont { set { FontFamily = value.Family; } }

        /// <summary>
        /// The path of the bound value the button shows.
        /// </summary>
        public string OnValueChangedBindingPath { get; set; }

        /// <summary>
        /// The button as its title: setting Title.Text sets its text.
        /// </summary>
        public Button Title { get { return this; } }
    }

    public partial class TextBlock
    {
        public const string FontSizeProperty = "FontSize";
        public const string FontWeightProperty = "FontWeight";
        public const string AlignmentProperty = "Alignment";

        public Color Color { set { Foreground = value; } }

        /// <summary>
        /// The text is laid out whole; a page keeps the length it would trim it to.
        /// </summary>
        public int TrimmingLength { get; set; }

        public bool SmallText { set { FontSize = value ? Theme.TextSizes.Medium : Theme.TextSizes.Normal; } }

        /// <summary>
        /// Whether the text is a key of the app's texts.
        /// </summary>
        public bool TextLocalized { get; set; }

        /// <summary>
        /// The text as lines.
        /// </summary>
        public string[] Texts { set { Text = value == null ? null : string.Join("\n", value); } }

        public Alvatec.InfiniteRunway.TextAlignment Alignment
        {
            set
            {
                TextAlignment = value == Alvatec.InfiniteRunway.TextAlignment.MiddleLeft ? HorizontalAlignment.Left : HorizontalAlignment.Center;
                VerticalTextAlignment = VerticalAlignment.Center;
            }
        }

        /// <summary>
        /// 700 and more draw in the bold face.
        /// </summary>
        public int FontWeight
        {
            set { FontFamily = value >= 700 ? "DejaVuSansCondensed-Bold" : null; }
        }

        public bool ForceBold { set { FontWeight = value ? 700 : 400; } }
    }

    /// <summary>
    /// Where a text sits in its block.
    /// </summary>
    public enum TextAlignment { MiddleLeft, Center }

    public class DataTemplate
    {
        public Style Style { get; set; }

        public Func<object, string> ItemRenderFunction { get; set; }
    }

    public static class ControlExtensions
    {
        public static T Place<T>(this T control, int column = 0, int row = 0, int colspan = 1, int rowspan = 1) where T : UIControl
        {
            control.Cell = (column, row, colspan, rowspan);
            control.HasCell = true;
            return control;
        }

        /// <summary>
        /// Sets the control's property of that name (TextBlock.FontSizeProperty, ...) to the value,
        /// converted to the property's type.
        /// </summary>
        public static T AddProperty<T>(this T control, string property, object value) where T : UIControl
        {
            var info = control.GetType().GetProperties().First(p => p.Name == property && p.CanWrite);
            var type = info.PropertyType;
            info.SetValue(control, type.IsInstanceOfType(value) ? value : type == typeof(Margin) ? new Margin(Convert.ToDouble(value)) : Convert.ChangeType(value, type));
            return control;
        }

        public static T PerformLayout<T>(this T control) where T : UIControl
        {
            control.UpdateLayout();
            return control;
        }

        public static T Add<T>(this UIControl control, string property, object value) where T : UIControl
        {
            return ((T)control).AddProperty(property, value);
        }

        /// <summary>
        /// Keeps the property at the value's result for the control, e.g. its parent's colour.
        /// </summary>
        public static T Add<T>(this T control, string property, Func<T, object> value) where T : UIControl
        {
            control.BindProperty(() =>
            {
                if (control.Parent != null)
                    control.AddProperty(property, value(control));
            });
            return control;
        }

        /// <summary>
        /// Does the action on the control and its property of that name, e.g. its image.
        /// </summary>
        public static T Add<T, TValue>(this T control, string property, Action<T, TValue> action) where T : UIControl
        {
            var info = typeof(T).GetProperties().First(p => p.Name == property && typeof(TValue).IsAssignableFrom(p.PropertyType));
            action(control, (TValue)info.GetValue(control));
            return control;
        }

        public static T Add<T>(this T control, Style style) where T : UIControl
        {
            style.Apply(control);
            return control;
        }

        public static T Set<T>(this T control, Action<T> action) where T : UIControl
        {
            action(control);
            return control;
        }

        /// <summary>
        /// Applies the style of that name, e.g. "TextBlack".
        /// </summary>
        public static T SetStyle<T>(this T control, string name) where T : UIControl
        {
            Style.Named[name].Apply(control);
            return control;
        }
    }
}
