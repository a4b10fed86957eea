/*
 * Gives the list a row collection of ListBoxItem objects that becomes its ItemsSource on first
 * access; inserting and clearing push the change to the list through UpdateSource.
 */
using System;
using System.Collections.ObjectModel;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.UI;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Rows given as items, each showing its Text; the list follows their adding and clearing.
    /// </summary>
    public partial class ListBox
    {
        public class ItemCollection : Collection<ListBoxItem>
        {
            private readonly ListBox list;

            public ItemCollection(ListBox list)
            {
                this.list = list;
            }

            protected override void InsertItem(int index, ListBoxItem item)
            {
                // The item is stored before UpdateSource runs, so the refresh sees it; Add also
                // comes through here.
                base.InsertItem(index, item);
                list.UpdateSource();
            }

            protected override void ClearItems()
            {
                base.ClearItems();
                list.UpdateSource();
                // Selection resets to none after clearing, since no row is left to select.
                list.SelectedIndex = -1;
            }
        }

        private ItemCollection items;

        public ItemCollection Items
        {
            get
            {
                if (items == null)
                {
                    items = new ItemCollection(this);
                    AddColumn(new DataGridColumnDefinition { Binding = "Text", HasStar = true });
                    // A height already set is kept; otherwise rows get 40 pixels scaled for the
                    // screen's DPI.
                    if (ItemHeight <= 0)
                        ItemHeight = UIUtils.ScaleForCurrentDPI(40);
                    ItemsSource = items;
                }
                return items;
            }
        }

        public bool AllowSearch { get; set; }

        public event EventHandler SelectedItemChanged
        {
            add { SelectedIndexChanged += value; }
            remove { SelectedIndexChanged -= value; }
        }
    }
}
