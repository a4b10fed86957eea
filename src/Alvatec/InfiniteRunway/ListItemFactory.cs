using System.Collections.Generic;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The rows of a list box, in order.
    /// </summary>
    public class ListItemFactory
    {
        private readonly List<object> items = new List<object>();

        public int Count
        {
            get { return items.Count; }
        }

        public void Clear()
        {
            items.Clear();
        }

        public void SupplyItem(object item)
        {
            items.Add(item);
        }

        /// <summary>
        /// Adds empty rows until there are count of them.
        /// </summary>
        public void Enlarge(int count)
        {
            while (items.Count < count)
                items.Add(null);
        }

        public object GetItem(int index)
        {
            return items[index];
        }
    }
}
