/*
 * A vertical list inside a ScrollViewer. Every add, remove or clear rebuilds the inner grid with
 * one fixed-height row per control, sets TotalHeight to ItemHeight times the count, and sizes the
 * grid to the viewer's width and that height. ItemSource fills the list from ComponentPool,
 * binding each item to the pool row at the same index. When selection is enabled, row clicks set
 * SelectedIndex and raise ItemClicked.
 */
namespace Alvatec.InfiniteRunway
{
    using System;
    using Alvatec.Framework;
    using Alvatec.InfiniteRunway.UI;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xna.Framework;

    public partial class ControlsListBox : ScrollViewer
    {
        private List<UIControl> controls;
        private bool hideSeparatorLines;
        public Grid grid;
        private Canvas canvas;
        public int ItemHeight;
        private int totalItemsHeight;

        public List<UIControl> Controls
        {
            set
            {
            }
        }

        public bool HideSeparatorLines
        {
            set
            {
            }
        }
        
        public enum Style { SingleColumn }

        public ControlsListBox(Style style) : this()
        {
        }

        public RoundedRectanglePolygon.Style SelectedBackgroundStyle { get; set; }

        public Color UnselectedForegroundColor { get; set; }

        public ControlsListBox()
        {
            // This height is used for every row, and a change takes effect on the next rebuild.
            ItemHeight = 40;
            controls = new List<UIControl>();
            grid = new Grid();
            AddChild(grid);
        }

        public int Count
        {
            get { return controls.Count; }
        }

        public event EventHandler ItemAdded;

        /// <summary>
        /// Raised when a row is tapped while selection is enabled; the row is then selected.
        /// </summary>
        public event EventHandler ItemClicked;

        public bool SelectionEnabled { get; set; }

        /// <summary>
        /// A value of -1 means no selection, and SelectedItem then returns null.
        /// </summary>
        public int SelectedIndex { get; private set; } = -1;

        public object SelectedItem { get { return SelectedIndex >= 0 ? controls[SelectedIndex].DataContext : null; } }

        public ScrollViewer ListScroll { get { return this; } }

        /// <summary>
        /// The row controls the items are shown in, one an item, taken in order.
        /// </summary>
        public UIControl[] ComponentPool { get; set; }

        /// <summary>
        /// Shows the items, each in the next row of the pool.
        /// </summary>
        public List<object> ItemSource
        {
            set
            {
                // Clearing first drops rows from an earlier source before the new ones are bound.
                Clear();
                // ComponentPool must hold at least value.Count rows, because item i goes to pool
                // row i. Each AddControl call rebuilds the whole grid, so n items cause n
                // rebuilds, and ItemAdded fires once per item.
                for (int i = 0; i < value.Count; i++)
                {
                    var row = ComponentPool[i];
                    row.DataContext = value[i];
                    // Unsubscribing before subscribing keeps a reused pool row from getting a
                    // second handler each time the list is filled again.
                    row.Clicked -= Row_Clicked;
                    row.Clicked += Row_Clicked;
                    AddControl(row);
                    ItemAdded?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private void Row_Clicked(object sender, EventArgs e)
        {
            // A pooled row answers only the list that shows it.
            var row = (UIControl)sender;
            if (!SelectionEnabled || row.Parent != grid)
                return;
            // IndexOf gives the row's position in controls, which matches its grid row because
            // RefreshItems places controls[i] at row i.
            SelectedIndex = controls.IndexOf(row);
            ItemClicked?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The width of the widest row.
        /// </summary>
        public int CalculateMinimumWidth()
        {
            // Max throws on an empty sequence, so an empty list returns zero explicitly.
            return controls.Count == 0 ? 0 : controls.Max(c => c.Bounds.Width);
        }
        public void BringSelectedItemIntoView(UIControl control)
        {

        }
        public override void Render(RenderingContext context)
        {
            // The background is drawn only when the control is visible and the background is not
            // fully transparent, and it is drawn before the base renders the children on top.
            if (IsVisible && Background.A > 0)
                context.DrawRectangle(Bounds, Background);
            base.Render(context);
        }

        public override void Update(float p)
        {
            base.Update(p);
        }

        private void RefreshBounds()
        {
            // The grid takes the viewer's position and width but the full content height, which
            // can exceed the viewer's own height. TotalHeight, set in RefreshItems, passes the
            // same height to the base ScrollViewer.
            grid.Bounds = new Rectangle(Bounds.X, Bounds.Y, Bounds.Width, totalItemsHeight);
            grid.UpdateLayout();
        }

        public void AddControl(UIControl control)
        {
            controls.Add(control);
            RefreshItems();
        }
        internal void RemoveControl(UIControl control)
        {
            // Removing a control that is not in the list still triggers a full rebuild.
            controls.Remove(control);
            RefreshItems();
        }
        private void RefreshItems()
        {
            // ToList copies the children first, so removing them does not alter the collection
            // being enumerated.
            foreach (var control in grid.Children.ToList())
                grid.RemoveChild(control);
            // Every row gets the same size. For example, 3 controls with ItemHeight 40 give row
            // sizes 40, 40, 40 and a total height of 120.
            grid.RowSizes = controls.Select(c => (double)ItemHeight).ToArray();
            for (int i = 0; i < controls.Count; i++)
                grid.AddChild(0, i, controls[i]);
            totalItemsHeight = ItemHeight * controls.Count;
            TotalHeight = totalItemsHeight;
            RefreshBounds();
        }

        protected override void OnBoundsChanged()
        {
            base.OnBoundsChanged();
            // The first bounds come from the base constructor, before the grid exists.
            if (grid != null)
                RefreshBounds();
        }

        internal void Clear()
        {
            // Leaves an empty grid with zero total height.
            controls.Clear();
            RefreshItems();

        }
    }
}
