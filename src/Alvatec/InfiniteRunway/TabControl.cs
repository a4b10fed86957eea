/*
 * Splits a grid into a strip of tab header buttons (buttonsGrid) and a content grid
 * (containerGrid). All tab contents share that grid's first cell, and only the selected one is
 * visible. AddTab creates a TabItem header for each tab, places it in a column for a Top or Bottom
 * strip or in a row for a Left or Right strip, and records its index; clicking a header selects
 * that index. The placement and header-size setters, and every bounds change, re-run
 * UpdateTabStripPlacement to divide the control's bounds between strip and contents. AddTab reads
 * the column definition at the new tab's index, so the strip needs at least as many column
 * definitions as tabs: six from the constructor, or as many as MaximumTabsPerRow sets.
 */
using Alvatec.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.InfiniteRunway.UI;

namespace Alvatec.InfiniteRunway
{
    public partial class TabControl : Grid
    {
        private Grid containerGrid;

        private Grid buttonsGrid;

        /// <summary>
        /// A tab's position in this list equals its Index; RemoveTab renumbers the tabs to keep it
        /// so.
        /// </summary>
        private List<TabItem> tabs = new List<TabItem>();

        /// <summary>
        /// The strip's share of the height for Top and Bottom, or of the width for Right; Left uses
        /// tabHeaderSize instead.
        /// </summary>
        private double tabHeaderPercentage = 0.15;

        /// <summary>
        /// Pixels: the strip width for Left, and the row height of each tab in a side strip.
        /// </summary>
        private int tabHeaderSize = 100;

        private Dock tabStripPlacement = Dock.Bottom;

        /// <summary>
        /// Starts at 0, so the first tab added is visible.
        /// </summary>
        private int selectedTabIndex;

        public event EventHandler SelectedTabChanged = delegate { };

        /// <summary>
        /// Replaces the list and refreshes visibility only; it does not add the tabs' controls or
        /// headers to the grids.
        /// </summary>
        public List<TabItem> Tabs
        {
            set
            {
                if (value == tabs)
                {
                    return;
                }

                tabs = value;
                RefreshTabs();
            }
        }

        public double TabHeaderPercentage
        {
            set
            {
                if (tabHeaderPercentage == value)
                {
                    return;
                }

                tabHeaderPercentage = value;
                UpdateTabStripPlacement();
            }
        }

        public int TabHeaderSize
        {
            set
            {
                if (tabHeaderSize == value)
                {
                    return;
                }

                tabHeaderSize = value;
                UpdateTabStripPlacement();
            }
        }

        public Dock TabStripPlacement
        {
            set
            {
                if (tabStripPlacement == value)
                {
                    return;
                }

                tabStripPlacement = value;
                UpdateTabStripPlacement();
            }
        }

        private void UpdateTabStripPlacement()
        {
            // The strip and the contents start on the whole control; each side takes its share.
            buttonsGrid.Bounds = containerGrid.Bounds = Bounds;
            if (tabStripPlacement == Dock.Bottom)
            {
                // With the default 0.15, the strip takes 15% of the height at the bottom and the
                // contents take the upper 85%.
                buttonsGrid.SetRelativeBoundsHeight((float)tabHeaderPercentage);
                buttonsGrid.AlignBottom(0, null);

                containerGrid.SetRelativeBoundsHeight(1f - (float)tabHeaderPercentage);
                containerGrid.AlignTop(0, null);
            }
            else if (tabStripPlacement == Dock.Top)
            {
                buttonsGrid.SetRelativeBoundsHeight((float)tabHeaderPercentage);
                buttonsGrid.AlignTop(0, null);

                containerGrid.SetRelativeBoundsHeight(1f - (float)tabHeaderPercentage);
                containerGrid.AlignBottom(0, null);
            }
            else if (tabStripPlacement == Dock.Left)
            {
                buttonsGrid.SetRelativeBoundsWidth(0f);
                // With Dock.Left the strip is a fixed tabHeaderSize wide and ends 24 points above
                // the container's bottom. The container takes the rest of the width beside it.
                buttonsGrid.SetBounds(containerGrid.Bounds.Left, null, tabHeaderSize, null, containerGrid.Bounds.Bottom - UIUtils.ScaleForCurrentDPI(24));
                buttonsGrid.HorizontalAlignment = HorizontalAlignment.Center; buttonsGrid.VerticalAlignment = VerticalAlignment.Center;
                // For example, bounds 1000 wide with tabHeaderSize 100 put the contents 100 from
                // the left edge, 900 wide.
                containerGrid.SetBounds(Bounds.Left + tabHeaderSize, null, Bounds.Width - tabHeaderSize, null, Bounds.Bottom);
            }
            else if (tabStripPlacement == Dock.Right)
            {
                // The strip takes its share of the width on the right side, and the contents take
                // the rest on the left.
                buttonsGrid.SetRelativeBoundsWidth((float)tabHeaderPercentage, null);
                buttonsGrid.AlignRight(0, null);

                containerGrid.SetRelativeBoundsWidth(1f - (float)tabHeaderPercentage, null);
                containerGrid.AlignLeft(0, null);
            }
        }

        public TabControl() : base()
        {
            buttonsGrid = new Grid();
            buttonsGrid.SetRelativeBoundsHeight((float)tabHeaderPercentage);
            buttonsGrid.AlignBottom(0, null);
            AddChild(buttonsGrid);

            // Six placeholder columns; AddTab resizes the used columns as tabs arrive.
            for (var i = 0; i < 6; i++)
            {
                buttonsGrid.AddColumnDefinition(100, UnitType.Percent, 0);
            }

            containerGrid = new Grid();
            containerGrid.SetRelativeBoundsHeight(1f - (float)tabHeaderPercentage);
            containerGrid.AlignTop(0, null);
            AddChild(containerGrid);
        }

        internal void RemoveTab(TabItem tabItem)
        {
            // Assumes the tab is present; IndexOf returns -1 otherwise, and RemoveAt then throws.
            // Later tabs are renumbered to match their new positions.
            var index = tabs.IndexOf(tabItem);
            tabs.RemoveAt(index);
            for (var i = index; i < tabs.Count; i++)
            {
                tabs[i].Index = i;
            }
            // Relies on each grid's children being in tab order, as AddTab adds one child to each
            // grid per tab. Column sizes and selectedTabIndex are left as they were.
            containerGrid.Children.RemoveRange(index, 1);
            buttonsGrid.Children.RemoveRange(index,1);
        }

        internal void AddTab(string header, UIControl control)
        {
            var tabItem = new TabItem();
            tabItem.Text = header;
            tabItem.Control = control;
            tabItem.Index = tabs.Count;
            // The index is read at click time, so a tab renumbered by RemoveTab selects its new
            // position.
            tabItem.ButtonClicked += (sender, e) =>
            {
                SetSelectedTab(tabItem.Index);
            };
            var column = buttonsGrid.ColumnDefinitions[tabs.Count];
            tabs.Add(tabItem);
            // Every used column's size is 100 divided by the new tab count, e.g. with three tabs
            // each column gets 33.
            for (var i = 0; i < tabs.Count; i++)
            {
                buttonsGrid.ColumnDefinitions[i].Size = 100 / tabs.Count;
            }
            // A strip at a side stacks its tabs, each a row as high as the strip is wide.
            if (tabStripPlacement == Dock.Left || tabStripPlacement == Dock.Right)
            {
                // Each tab adds a row of tabHeaderSize pixels, and its header spans every column
                // of that row.
                buttonsGrid.AddRowDefinition(new RowDefinition(GridUnit.Pixel, tabHeaderSize));
                buttonsGrid.AddChild(0, tabItem.Index, buttonsGrid.ColumnDefinitions.Count, 1, tabItem);
            }
            else
                buttonsGrid.AddChild(tabItem.Index, 0, tabItem);
            // Every content goes into the same cell, stacked; visibility decides which one shows.
            containerGrid.AddChild(0, 0, control);
            // Only the selected tab's content shows.
            control.Visibility = tabItem.Index == selectedTabIndex;
        }

        /// <summary>
        /// Adds the item's control as a new tab headed by the item's text.
        /// </summary>
        public void AddPage(TabItem tabItem)
        {
            AddTab(tabItem.Text, tabItem.Control);
        }

        public void RefreshTabs()
        {
            // Marks the layout for recalculation, then shows the content whose tab index matches
            // the selection.
            IsLayoutDirty = true;
            for (var i = 0; i < tabs.Count; i++) 
            {
                var tabItem = tabs[i];
                tabItem.Control.Visibility = tabItem.Index == selectedTabIndex;
            }
        }

        public void SetSelectedTab(int p)
        {
            // There is no range check, and the event fires even when the index is unchanged.
            selectedTabIndex = p;
            RefreshTabs();
            SelectedTabChanged(this, EventArgs.Empty);
        }

        protected override void OnBoundsChanged()
        {
            // The first bounds come from the base constructor, before the strip exists.
            if (buttonsGrid != null)
                UpdateTabStripPlacement();

            base.OnBoundsChanged();
        }

        /// <summary>
        /// How many tab columns the strip has.
        /// </summary>
        public int MaximumTabsPerRow
        {
            // Also replaces the definitions of tabs already placed; their sizes return to 100
            // until the next AddTab sets them again.
            set
            {
                buttonsGrid.ColumnDefinitions.Clear();
                for (var i = 0; i < value; i++)
                    buttonsGrid.AddColumnDefinition(100, UnitType.Percent, 0);
            }
        }

        public int SelectedTabIndex
        {
            get { return selectedTabIndex; }
            set
            {
                SetSelectedTab(value);
            }
        }
    }
}
