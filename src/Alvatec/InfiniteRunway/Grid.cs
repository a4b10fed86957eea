using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

#if __WINDOWS__
using System.Windows;
using System.Windows.Controls;
#elif __IPHONE__
using UIKit;
using Alvatec.iPhone;
#endif

using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    public partial class Grid : ContainerControl
    {
        List<ColumnDefinition> columns;
        List<RowDefinition> rows;
        List<GridItem> items;

        public List<ColumnDefinition> ColumnDefinitions { get { return columns; } set { columns = value; } }
        public List<RowDefinition> RowDefinitions { get { return rows; } set { rows = value; } }

        bool showLines;
        bool measured;
        Size currentSize;
        bool IsDirty = false;
        bool controlChangeIsDirty = false;
        public bool IsLayoutDirty
        {
            set
            {
                IsDirty = value;
            }
        }

        /// <summary>
        /// Constructs a new Grid Control.
        /// </summary>
        public Grid()
        {
            items = new List<GridItem>();
            columns = new List<ColumnDefinition>();
            rows = new List<RowDefinition>();
        }

        /// <summary>
        /// Disposes the current Grid.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            IsDirty = true;
        }

        /// <summary>
        /// Updates the position of a child within the grid.
        /// </summary>
        public void UpdateChildPosition(int column, int row, int colSpan, int rowSpan, UIControl control)
        {
        }

        /// <summary>
        /// Adds a child to the grid with explicit span.
        /// </summary>
        public void AddChild(int column, int row, int colSpan, int rowSpan, UIControl control)
        {
            GridItem item = new GridItem()
            {
                Column = column,
                Row = row,
                Control = control,
                ColumnSpan = colSpan,
                RowSpan = rowSpan
            };

            items.Add(item);
            base.AddChild(control);

            IsDirty = true;
        }

        /// <summary>
        /// Adds a child to the grid.
        /// </summary>
        public void AddChild(int column, int row, UIControl control)
        {
            GridItem item = new GridItem()
            {
                Column = column,
                Row = row,
                Control = control,
                ColumnSpan = 1,
                RowSpan = 1
            };

            items.Add(item);
            base.AddChild(control);
            
            IsDirty = true;
        }

        internal void RemoveChild(UIControl control)
        {
            GridItem item = this.items.Where(i => i.Control == control).FirstOrDefault();
            if (item != null)
            {
                this.items.Remove(item);
                this.children.Remove(control);
            }
        }

		/// <summary>
		/// The background also covers the left and right margins.
		/// </summary>
		public bool BackgroundIgnoresHorizontalMargin { get; set; }

		public override void Render(RenderingContext context)
		{
			if (!IsVisible)
				return;
			var backgroundBounds = Bounds;
			if (BackgroundIgnoresHorizontalMargin && Margin != null)
				backgroundBounds = new Rectangle(Bounds.X - (int)Margin.Left, Bounds.Y, Bounds.Width + (int)(Margin.Left + Margin.Right), Bounds.Height);
			if (Background.A > 0)
				context.DrawRectangle(backgroundBounds, Background);
			base.Render(context);
		}

        /// <summary>
        /// Executes on bounds changed.
        /// </summary>
        protected override void OnBoundsChanged()
        {
            IsLayoutDirty = true;
        }

        public DockLayout Layout { get; set; }

        public override void UpdateLayout()
        {
            if (Layout != null)
                Layout.Arrange(this);
            else
                ArrangeCells();
        }

        /// <summary>
        /// The first control below this grid with the given name and type.
        /// </summary>
        public T Get<T>(string name) where T : UIControl
        {
            var found = new List<T>();
            if (Children != null)
                FindControls<T>(Children, found);
            return found.FirstOrDefault(c => c.Name == name);
        }

        public bool DisableSmartScaling
        {
            set { }
        }

        public bool ShowLines
        {
            set { showLines = value; }
        }

        private class GridItem
        {
            int column, row;
            UIControl control;
            int columnSpan, rowSpan;

            public int Column
            {
                get { return column; }
                set { column = value; }
            }

            public int Row
            {
                get { return row; }
                set { row = value; }
            }

            public UIControl Control
            {
                get { return control; }
                set { control = value; }
            }

            public int ColumnSpan
            {
                get { return columnSpan; }
                set { columnSpan = value; }
            }

            public int RowSpan
            {
                get { return rowSpan; }
                set { rowSpan = value; }
            }
        }
    }
}
