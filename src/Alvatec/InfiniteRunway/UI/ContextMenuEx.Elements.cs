using System;
using System.Collections.Generic;
using System.Linq;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway.UI
{
    /// <summary>
    /// The menu filled entry by entry: its elements (the column headers first, then the items,
    /// which it shows as rows), sized to its rows, placed and shown; filled again after it was
    /// shown and closed, it starts over from its headers.
    /// </summary>
    public partial class ContextMenuEx
    {
        readonly Dictionary<string, Action> tweens = new Dictionary<string, Action>();
        int headerCount = -1;
        bool shown;

        public List<object> Elements { get; } = new List<object>();

        public bool SharesContainer { get; set; }

        public int Id { get { return TouchInputPriority; } set { TouchInputPriority = value; } }

        public bool IsClickOutsideEnabled { get; set; }

        public bool IsClickOutsideDismissed { get; set; }

        /// <summary>
        /// The area the menu opens in.
        /// </summary>
        public RectangleF Container { get; set; }

        public void SetTween(string name, Action completed)
        {
            tweens[name] = completed;
        }

        public void AddItem(object item, bool refresh)
        {
            if (headerCount < 0)
                headerCount = Elements.Count;
            if (shown && !IsVisible)
            {
                Elements.RemoveRange(headerCount, Elements.Count - headerCount);
                shown = false;
            }
            Elements.Add(item);
            if (refresh)
                ItemsSource = Elements.Skip(headerCount);
        }

        /// <summary>
        /// An entry shown by its label; the value it stands for is not kept.
        /// </summary>
        public void AddItem(string label, string value)
        {
            AddItem(label, true);
        }

        public void ClearItems()
        {
            Elements.Clear();
            headerCount = -1;
            ItemsSource = Elements;
        }

        public void FitContentSize()
        {
            Width = itemsListBox.Width = 256;
            Height = itemsListBox.Height = itemsListBox.ItemHeight * itemsListBox.Count;
        }

        public void Animate_In()
        {
            shown = true;
            Open(new Vector2(Bounds.X, Bounds.Y));
        }
    }
}
