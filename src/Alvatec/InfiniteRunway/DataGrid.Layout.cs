using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// The grid's frame: a grid the size of the data grid that holds the header row and the list
	/// of rows.
	/// </summary>
	public partial class DataGrid
	{
		private Grid skeleton;

		protected Grid skeletonGrid
		{
			get
			{
				if (skeleton == null)
				{
					skeleton = new Grid();
					AddChild(skeleton);
				}
				return skeleton;
			}
		}

		/// <summary>
		/// Lays the header and the rows out again at the grid's size.
		/// </summary>
		public bool IsLayoutDirty
		{
			set
			{
				skeletonGrid.Bounds = Bounds;
				skeletonGrid.IsLayoutDirty = value;
				if (listBox != null && !skeletonGrid.Children.Contains(listBox))
					RefreshHeaderState();
			}
		}

		/// <summary>
		/// One column per width, in pixels, or a star column for -1.
		/// </summary>
		public double[] ColumnWidths
		{
			set
			{
				foreach (double width in value)
					AddColumn(new DataGridColumnDefinition { Width = width < 0 ? 0 : (int)width, HasStar = width < 0 });
			}
		}
	}
}
