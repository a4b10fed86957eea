using System;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The selection as other pages name it: the selected tab's page by its control's name.
    /// </summary>
    public partial class TabControl
    {
        public event EventHandler PageSelected { add { SelectedTabChanged += value; } remove { SelectedTabChanged -= value; } }

        public string SelectedPage
        {
            get { return selectedTabIndex < tabs.Count ? tabs[selectedTabIndex].Control.Name : null; }
            set { SetSelectedTab(tabs.FindIndex(t => t.Control.Name == value)); }
        }

        public UIControl SelectedControl
        {
            get { return selectedTabIndex < tabs.Count ? tabs[selectedTabIndex].Control : null; }
            set { SetSelectedTab(tabs.FindIndex(t => t.Control == value)); }
        }

        public int SelectedIndex { get { return selectedTabIndex; } set { SetSelectedTab(value); } }

        /// <summary>
        /// A tab headed by the control's name.
        /// </summary>
        public void Add(UIControl control)
        {
            AddTab(control.Name, control);
        }
    }
}
