using System.Collections;
using System.Collections.Generic;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The table and row names the controller's boards are written with, on the built controls.
    /// </summary>
    public partial class UIControl
    {
        public const string WidthProperty = "Width", HeightProperty = "Height";

        public bool Hidden { get { return IsHidden; } set { IsHidden = value; } }

        /// <summary>
        /// The live session's world the control shows.
        /// </summary>
        public global::RenleLix.Cloud.Multiplayer.Shared.NetworkedATCWorld World => ATC.ATCManager.Instance?.World;

        /// <summary>
        /// Binds the control's property to the same-named one of its parent (Width, Height).
        /// </summary>
        public void Bind(string property, string parentProperty)
        {
        }
    }

    public partial class Grid
    {
        public List<RowDefinition> Rows => RowDefinitions;

        protected void AddItem(UIControl control)
        {
            AddChild(control);
        }
    }

    public partial class Button
    {
        public int MinimumButtonWidth { get; set; }

        public string OverlayText { get; set; }
    }

    public enum GridUnitType { Pixel, Star }

    /// <summary>
    /// A row of a grid: its height in pixels, or its share of the rest for Star.
    /// </summary>
    public class GridRowDefinition : RowDefinition
    {
        public GridUnitType GridUnitType { get { return HasStar ? GridUnitType.Star : GridUnitType.Pixel; } set { HasStar = value == GridUnitType.Star; } }
    }

    public partial class DataGridColumnDefinition
    {
        public int ColumnWidth { get { return Width; } set { Width = value; } }
        public HorizontalAlignment HorizontalHeaderAlignment { get; set; }
        public DataGrid.RenderingCellDelegate HeaderRenderFunction { get; set; }
        public DataGrid.RenderingCellDelegate RenderFunction { get; set; }
        public Thickness Margin { get; set; }
    }

    public partial class DataGrid
    {
        /// <summary>
        /// The rows' list, made on first use.
        /// </summary>
        public IList ItemSource
        {
            get { return itemSource ?? (ItemSource = new List<object>()); }
            set { itemSource = value; ItemsSource = value; }
        }

        IList itemSource;

        public new void UpdateDataContext()
        {
            base.UpdateDataContext();
        }

        public void RefreshDataGrid()
        {
            IsLayoutDirty = true;
        }
    }

    public partial class ListBox
    {
        public IList ItemSource
        {
            get { return (IList)(ItemsSource ?? (ItemsSource = new List<object>())); }
            set { ItemsSource = value; }
        }
    }
}

namespace Alvatec.InfiniteRunway.UI
{
    public partial class ContextMenuEx
    {
        public int MinWidth { get; set; }
    }
}
