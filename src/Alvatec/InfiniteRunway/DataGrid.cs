using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;

#if __IOS__
using UIKit;
using Alvatec.iPhone;
#elif __ANDROID__
using Android.Widget;
using Alvatec.Droid;
#endif

namespace Alvatec.InfiniteRunway
{
	public partial class DataGrid : ContainerControl
	{
		public event RenderingItemDelegate RenderingRow;
		public event EventHandler SelectedIndexChanged = delegate { };
		public event EventHandler<CellTappedEventArgs> CellTapped = delegate { };
		List<DataGridColumnDefinition> columns = new List<DataGridColumnDefinition>();
		protected Grid headerGrid;
		protected ListBox listBox;
		List<object> internalList = new List<object>();
		int maxColumnLength = 0;
		object _itemsSource;

		bool showHeader = false;

		public List<DataGridColumnDefinition> Columns
		{
			get { return columns; }
			set { columns = value; }
		}

		public ListBox ListBox
		{
			get { return listBox; }
			set { listBox = value; }
		}

		public object SelectedItem
		{
			get { return listBox.SelectedItem; }
			set
			{
				listBox.SelectedIndex = internalList.IndexOf(value);
			}
		}

		public int HeaderHeight
		{
			set
			{
				if (headerGrid != null)
					headerGrid.RowDefinitions = new List<RowDefinition>() { 
						new RowDefinition() { Height = value }
					};
			}
		}

		public object ItemsSource
		{
			get { return _itemsSource; }
			set
			{
				this._itemsSource = value;
				IsLayoutDirty = true;
			}
		}

		protected override void OnBoundsChanged()
		{
			base.OnBoundsChanged();

			IsLayoutDirty = true;
		}

		private void RefreshHeaderState()
		{
			bool needsGrid = this.showHeader;

			if (needsGrid)
			{
				if (headerGrid != null)
					RemoveChild(headerGrid);

				headerGrid = new Grid();
				headerGrid.Background = Color.MediumBlue;
				headerGrid.RowDefinitions = new List<RowDefinition>() { 
					new RowDefinition() { Height = 25 }
				};
				headerGrid.ColumnDefinitions = new List<ColumnDefinition>(columns);
				for (int i = 0; i < columns.Count; i++)
					headerGrid.AddChild(i, 0, new TextBlock());

				skeletonGrid.AddChild(0, 0, headerGrid);
				skeletonGrid.AddChild(0, 1, listBox);

				skeletonGrid.RowDefinitions = new List<RowDefinition>() { 
					new RowDefinition() { Height = 25 },
					new RowDefinition() { HasStar = true }
				};
			}
			else
			{
				if (headerGrid != null)
					RemoveChild(headerGrid);

				skeletonGrid.RowDefinitions = new List<RowDefinition>() { 
					new RowDefinition() { HasStar = true }
				};
				skeletonGrid.AddChild(0, 0, listBox);
			}

			skeletonGrid.ColumnDefinitions = new List<ColumnDefinition>() { 
				new ColumnDefinition() { HasStar = true }
			};

			if (this.listBox != null)
				this.listBox.RequestUpdateForPresentation();
		}

		#region Source Denormalization

		protected virtual void UpdateSource()
		{
			this.internalList.Clear();
			System.Collections.IEnumerable enumeration = (System.Collections.IEnumerable)_itemsSource;
			if (enumeration != null)
			{
				System.Collections.IEnumerator e = enumeration.GetEnumerator();
				while (e.MoveNext() == true)
				{
					this.internalList.Add(e.Current);
				}
			}
		}
		
		#endregion

		public DataGrid()
		{
			listBox = new ListBox();
			listBox.RenderingItem += listBox_RenderingItem;
			listBox.Tapped += listBox_Tapped;

			listBox.SelectedIndexChanged += listBox_SelectedIndexChanged;

			IsLayoutDirty = true;
		}

		private void listBox_Tapped(object sender, EventArgs e)
		{
			if (CellTapped != null)
				CellTapped(this, new CellTappedEventArgs());
		}

		private void listBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (SelectedIndexChanged != null)
				SelectedIndexChanged(this, e);
		}

		/// <summary>
		/// Draws one cell: the row's item, the cell's text, its column and where it lies.
		/// </summary>
		public delegate void RenderingCellDelegate(DataGrid grid, RenderingContext context, object item, string value, DataGridColumnDefinition columnDefinition, Rectangle rowBounds, int columnIndex, Rectangle cellBounds, Color foreground);

		public event RenderingCellDelegate CellRendering;
		private void listBox_RenderingItem(ListBox list, RenderingContext context, object item, Rectangle bounds, Color foreground, int rowIndex)
		{
			if (this.RenderingRow != null)
				this.RenderingRow(list, context, item, bounds, foreground, rowIndex);

		}

		public void SetColumnText(int index, string str)
		{
			if (headerGrid != null)
				((TextBlock)headerGrid.Children[index]).Text = str;
		}

		public void SetColumnTextAlignment(int index, HorizontalAlignment alignment)
		{
			if (headerGrid != null)
				((TextBlock)headerGrid.Children[index]).TextAlignment = alignment;
		}

		public void AddColumn(DataGridColumnDefinition columnDefinition)
		{
			this.columns.Add(columnDefinition);
			this.RefreshHeaderState();

			this.listBox.AddColumn(columnDefinition);

			if (this.headerGrid != null)
			{
				TextBlock lb = new TextBlock();
				headerGrid.AddChild(this.columns.Count - 1, 0, lb);
			}
		}

		public override void Render(RenderingContext context)
		{
			if (this._itemsSource != null)
				this.listBox.ItemsSource = this._itemsSource;
			// Columns added to the list directly are shown too.
			foreach (var column in columns)
				this.listBox.AddColumn(column, this);

			base.Render(context);
		}


		public int SelectedIndex
		{
			get { return listBox != null ? listBox.SelectedIndex : -1; }
			set
			{
				if (listBox != null)
					listBox.SelectedIndex = value;
			}
		}

		internal void BringSelectedItemIntoView()
		{
			this.listBox.BringSelectedItemIntoView();
		}


		public bool ShowHeader
		{
			set
			{
				if (showHeader != value)
				{
					showHeader = value;
					this.RefreshHeaderState();
				}
			}
		}
	}
}
