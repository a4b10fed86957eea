using System;
using System.Collections.Generic;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A drop-down choice among labelled items; the selection is the chosen item's tag.
    /// </summary>
    public class ComboBox : UIControl
    {
        string selectedPage;

        public List<ComboBoxItem> Items { get; } = new List<ComboBoxItem>();

        public event EventHandler SelectedPageChanged;

        public string SelectedPage
        {
            get { return selectedPage; }
            set { selectedPage = value; SelectedPageChanged?.Invoke(this, EventArgs.Empty); }
        }
    }

    public class ComboBoxItem
    {
        public string Label { get; set; }
        public string Tag { get; set; }
    }
}
