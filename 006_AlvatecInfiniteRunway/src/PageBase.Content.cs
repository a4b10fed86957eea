using System;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    public enum Orientation { Horizontal, Vertical }

    /// <summary>
    /// A page built in code: its content (Control) and below it (Orientation.Vertical) or beside
    /// it a footer strip, in the page's root grid; the button styles its controls take.
    /// </summary>
    public partial class PageBase
    {
        public class PageFooter
        {
            readonly PageBase page;
            UIControl control;

            internal PageFooter(PageBase page)
            {
                this.page = page;
            }

            public UIControl Control
            {
                get { return control; }
                set { control = value; page.AddContent(value, 1); }
            }

            public HorizontalAlignment ControlHAlignment { get { return control.HorizontalAlignment; } set { control.HorizontalAlignment = value; } }
        }

        protected static Style GenericButtonStyle { get; } = new Style();
        protected static Style ImageButtonStyle { get; } = new Style();
        protected static Style SelectButtonStyle { get; } = new Style();

        private UIControl control;
        private PageFooter footer;

        public Orientation Orientation { get; set; }

        public HorizontalAlignment ControlHAlignment { get { return Root.HorizontalAlignment; } set { Root.HorizontalAlignment = value; } }

        public VerticalAlignment ControlVAlignment { get { return Root.VerticalAlignment; } set { Root.VerticalAlignment = value; } }

        public UIControl Control
        {
            get { return control; }
            set { control = value; AddContent(value, 0); }
        }

        public PageFooter Footer
        {
            get { return footer ?? (footer = new PageFooter(this)); }
        }

        private Grid Root
        {
            get
            {
                if (resizeGrid == null)
                    InitializeResizeGrid();
                return resizeGrid;
            }
        }

        /// <summary>
        /// The content takes the first cell and the rest of the page; the footer the second cell,
        /// 60 high (or wide).
        /// </summary>
        private void AddContent(UIControl content, int cell)
        {
            var sizes = new double[] { -1, UIUtils.ScaleForCurrentDPI(60) };
            Root.Layout = null;
            if (Orientation == Orientation.Vertical)
            {
                Root.RowSizes = sizes;
                Root.AddChild(0, cell, content);
            }
            else
            {
                Root.ColumnSizes = sizes;
                Root.AddChild(cell, 0, content);
            }
        }

        protected virtual void OnBackClicked()
        {
            WindowContainer.Instance.GoBack();
        }
    }
}
