using System;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Input;
using Alvatec.InfiniteRunway.Cloud;

namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// Report panel: a grid of grade rows above a controls list, with Switch and Close buttons
	/// underneath.
	/// </summary>
	public class GradeControl : Grid
	{
		private ControlsListBox controlsList;
		private Button switchButton;
		private Button closeButton;
		private DataGrid reportsGrid;
		private int normalFont, smallFont, glyphFont;

		public GradeControl()
		{
			normalFont = UIUtils.GetFontForCurrentResolution("SegoeWP", Theme.TextSizes.Medium);
			smallFont = UIUtils.GetFontForCurrentResolution("SegoeWP", Theme.TextSizes.Small);
			glyphFont = UIUtils.GetFontForCurrentResolution(Theme.DefaultGlyphFontFamily, Theme.TextSizes.Large);
			// Content sits centred inside this control's 50-pixel margin and its black background.
			var container = new Grid()
			{ HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, RowSizes = new double[] { -1, 50 } };

			var actionsGrid = new Grid();
			actionsGrid.AddColumnDefinition(100, UnitType.Percent, 0);
			// A fixed 25-pixel spacer column keeps Switch (column 0) and Close (column 2) apart.
			actionsGrid.AddColumnDefinition(25, UnitType.Pixel, 25);
			actionsGrid.AddColumnDefinition(100, UnitType.Percent, 0);

			// Switch starts disabled.
			switchButton = new Button()
			{
				Text = "SWITCH",
				Enabled = false
			};
			switchButton.ButtonClicked += SwitchButton_ButtonClicked;
			actionsGrid.AddChild(0, 0, switchButton);

			closeButton = new Button()
			{
				Text = "CLOSE"
			};
			closeButton.ButtonClicked += CloseButton_ButtonClicked;
			actionsGrid.AddChild(2, 0, closeButton);

			var dataGridGrid = new Grid();
			dataGridGrid.AddColumnDefinition(100, UnitType.Percent, 0);
			dataGridGrid.RowSizes = new double[] { 1, -1, -1 };

			// The reports grid and reportsRectangle both sit in cell (0, 1).
			reportsGrid = new DataGrid()
			{
				Margin = new Margin(10)
			};

			// All four columns route through ReportsGrid_CellRendering. It custom-draws column 0
			// and hands the others to the default renderer.
			var nameColumn = new DataGridColumnDefinition() { Width = 200 };
			reportsGrid.CellRendering += ReportsGrid_CellRendering;
			var valueColumn = new DataGridColumnDefinition() { Width = 100 };
			var requiredValueColumn = new DataGridColumnDefinition() { Width = 100 };
			var levelColumn = new DataGridColumnDefinition() { Width = 100 };
			reportsGrid.AddColumn(nameColumn);
			reportsGrid.AddColumn(valueColumn);
			reportsGrid.AddColumn(requiredValueColumn);
			reportsGrid.AddColumn(levelColumn);

			var reportsRectangle = new RectangleShape()
			{
				Stroke = Color.White,
				StrokeThickness = 1,
				Fill = new Color(32, 32, 32, 128)
			};

			controlsList = new ControlsListBox();
			controlsList.Margin = new Margin(10);
			controlsList.ItemHeight = 50;

			dataGridGrid.AddChild(0, 1, reportsGrid);
			dataGridGrid.AddChild(0, 1, reportsRectangle);
			dataGridGrid.AddChild(0, 2, controlsList);

			container.AddChild(0, 0, dataGridGrid);
			container.AddChild(0, 1, actionsGrid);

			// This background is added to the control before the content container.
			var contentBackground = new RectangleShape()
			{
				Fill = new Color(0, 0, 0, 200),
				Stroke = Color.White,
				StrokeThickness = 4
			};

			AddChild(0, 0, contentBackground);

			Margin = new Margin(50);

			AddChild(0, 0, container);

			Load();
		}

		public void Load()
		{
		}

		/// <summary>
		/// Date, Tag and Description can only be written. The renderers read only Type.
		/// </summary>
		public class Entry
		{
			private string date;
			private object tag;
			private string description;

			public string Date {
				set { date = value; }
			}

			public object Tag {
				set { tag = value; }
			}

			public string Description {
				set { description = value; }
			}

			public string Type { get; internal set; }
			public DateTimeOffset DateVal { get; internal set; }
		}

		void CloseButton_ButtonClicked(object sender, EventArgs e)
		{
			// The panel is hidden, not removed, so setting Visibility shows it again.
			Visibility = false;
		}

		/// <summary>
		/// The glyph is looked up as "Events_" + Type. The lookup throws when no Glyphs member has
		/// that name, so every Type needs a matching glyph.
		/// </summary>
		void ListBox_RenderingItem(ListBox list, RenderingContext context, object item, Rectangle bounds, Color foreground, int rowIndex)
		{
			Entry entry = (Entry)item;

			context.DrawString(entry.Type, bounds.X + 36, bounds.Y,
				normalFont, foreground);

			// Draw event type glyph
			context.DrawString((string)typeof(Theme.Glyphs).GetField("Events_" + entry.Type).GetValue(null),
				bounds.X + 8, bounds.Y + 4, glyphFont, foreground);
		}

		void SwitchButton_ButtonClicked(object sender, EventArgs e)
		{
		}

		void ReportsGrid_CellRendering(DataGrid grid, RenderingContext context, object item, string value, 
			DataGridColumnDefinition column, Rectangle rowBounds, int columnIndex, Rectangle cellBounds, Color foreground)
		{
			// Every row item must be an Entry, or the cast throws InvalidCastException.
			Entry entry = (Entry)item;

			if (columnIndex == 0)
			{
				// The text box is inset 14 px and the text starts 34 px further in, so 48 px from
				// the cell edge. That leaves room for the glyph drawn at cell X + 8.
				Rectangle dataBounds = new Rectangle(cellBounds.X + 14, cellBounds.Y, cellBounds.Width - 14, cellBounds.Height);
				context.DrawString(entry.Type, dataBounds.X + 34, dataBounds.Y,
					normalFont, foreground);
				// The value goes on a second line 18 px lower, in red small font, and only when it
				// is non-empty.
				if (!String.IsNullOrEmpty(value))
				{
					context.DrawString(value, dataBounds.X + 34, dataBounds.Y + 18,
						smallFont, new Color(204, 44, 30, 255));
				}

				// Draw event type glyph

				String key = "Events_";
				// Any type starting with the violation text shares the single Events_Violation
				// glyph. Other types need an Events_<Type> member or the lookup throws.
				if (entry.Type.StartsWith (Resources.AppResources.Global_Violation)) {
					key += "Violation";
				} else {
					key += entry.Type;
				}


				context.DrawString((string)typeof(Theme.Glyphs).GetField(key).GetValue(null),
					cellBounds.X + 8, cellBounds.Y + 4, glyphFont, foreground);

			}
			else
			{
				// Columns 1 to 3 use default text rendering.
				context.DrawString(value, cellBounds.X, cellBounds.Y, normalFont, foreground);
			}
		}
	}
}
