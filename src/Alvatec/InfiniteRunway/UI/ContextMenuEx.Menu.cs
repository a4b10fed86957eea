/*
 * Keeps a menu as a list of items holding text and an id, and opens the context menu with those
 * items as its rows. ShowMenu sets the rows, sizes the menu to them, then opens it at the given
 * point.
 */
using System.Collections.Generic;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway.UI
{
    /// <summary>
    /// A menu of actions, each with the id its handler switches on, opened at a point as large as
    /// its rows.
    /// </summary>
    public partial class ContextMenuEx
    {
        public class MenuItem
        {
            public string Text { get; set; }
            public int Source { get; set; }

            public override string ToString()
            {
                return Text;
            }
        }

        public class Menu
        {
            public List<MenuItem> Items { get; } = new List<MenuItem>();

            /// <summary>
            /// Only the text and the source id go into the item.
            /// </summary>
            public MenuItem AddMenuItem(string text, int source, int icon, int group, UIControl owner)
            {
                var item = new MenuItem { Text = text, Source = source };
                Items.Add(item);
                return item;
            }
        }

        /// <summary>
        /// Rows are set before FitContentSize, so the height it computes (ItemHeight times the
        /// count, e.g. 3 rows of 40 give 120) covers this menu.
        /// </summary>
        public void ShowMenu(Menu menu, Vector2 position, PageBase page, UIControl owner, Rectangle ownerBounds, int mode)
        {
            ItemsSource = menu.Items;
            FitContentSize();
            Open(position);
        }

        public void Inactive()
        {
            Visible = false;
        }
    }
}
