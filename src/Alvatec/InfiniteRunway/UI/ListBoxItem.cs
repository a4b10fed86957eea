namespace Alvatec.InfiniteRunway.UI
{
    public enum ListBoxAlignment
    {
        Left,
        Center,
        Right
    }

    /// <summary>
    /// One entry of a menu list: its title, the object it stands for and its order. The menu
    /// lays every entry out alike, so the enabled, selectable and alignment arguments are not kept.
    /// </summary>
    public class ListBoxItem
    {
        public ListBoxItem(int index, bool enabled, object relativeObject, bool selectable, ListBoxAlignment alignment, string title)
        {
            Index = index;
            RelativeObject = relativeObject;
            Title = title;
        }

        public ListBoxItem()
        {
        }

        public int Index { get; }
        public object RelativeObject { get; set; }
        public string Title { get; set; }
        public object Object { get { return RelativeObject; } set { RelativeObject = value; } }
        public string Text { get { return Title; } set { Title = value; } }
        public bool IsSelected { get; set; }
        public bool IgnoreSelection { get; set; }

        public override string ToString()
        {
            return Title;
        }
    }
}
