using System;
using System.Collections.Generic;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Assets;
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

		public GradeControl()
		{
			// Content sits centred inside this control's 50-pixel margin and its black background.
			var container = new Grid(new GridLayout(GridLayout.Mode.Relative, GridLayout.Mode.Relative))
			{ HorizontalAlignment = HorizontalAlignment.Center };

			var actionsGrid = new Grid(new GridLayout(GridLayout.Mode.AutoSize, GridLayout.Mode.AutoSize));
			actionsGrid.AddColumnDefinition(new ColumnDefinition(GridUnit.Auto));
			// A fixed 25-pixel spacer column keeps Switch (column 0) and Close (column 2) apart.
			actionsGrid.AddColumnDefinition(new ColumnDefinition(GridUnit.Pixel, 25));
			actionsGrid.AddColumnDefinition(new ColumnDefinition(GridUnit.Auto));

			// Switch starts disabled.
			switchButton = new Button()
			{
				Text = Strings.SWITCH,
				Enabled = false,
				GridPosition = new GridLocation(0, 0)
			};
			switchButton.ButtonClicked += SwitchButton_ButtonClicked;
			actionsGrid.Add(switchButton);

			closeButton = new Button()
			{
				Text = Strings.CLOSE,
				GridPosition = new GridLocation(2, 0)
			};
			closeButton.ButtonClicked += CloseButton_ButtonClicked;
			actionsGrid.Add(closeButton);

			var dataGridGrid = new Grid();
			dataGridGrid.AddColumnDefinition(new ColumnDefinition(GridUnit.Relative, 1.0f));
			dataGridGrid.AddRowDefinition(new RowDefinition(GridUnit.Auto));
			dataGridGrid.AddRowDefinition(new RowDefinition(GridUnit.Relative, 1.0f));
			dataGridGrid.AddRowDefinition(new RowDefinition(GridUnit.Auto));

			// The reports grid and reportsRectangle both sit in cell (0, 1).
			reportsGrid = new DataGrid()
			{
				Margin = new Margin(10),
				GridPosition = new GridLocation(0, 1)
			};

			// All four columns route through ReportsGrid_CellRendering. It custom-draws column 0
			// and hands the others, an entry's Value, RequiredValue and Level, to the default renderer.
			var nameColumn = new DataGridTextColumn(GridUnit.Pixel, 200);
			nameColumn.CellRendering += ReportsGrid_CellRendering;
			var valueColumn = new DataGridTextColumn(GridUnit.Pixel, 100) { Binding = "Value" };
			valueColumn.CellRendering += ReportsGrid_CellRendering;
			var requiredValueColumn = new DataGridTextColumn(GridUnit.Pixel, 100) { Binding = "RequiredValue" };
			requiredValueColumn.CellRendering += ReportsGrid_CellRendering;
			var levelColumn = new DataGridTextColumn(GridUnit.Pixel, 100) { Binding = "Level" };
			levelColumn.CellRendering += ReportsGrid_CellRendering;
			reportsGrid.Columns.Add(nameColumn);
			reportsGrid.Columns.Add(valueColumn);
			reportsGrid.Columns.Add(requiredValueColumn);
			reportsGrid.Columns.Add(levelColumn);
			reportsGrid.ListBox.ItemHeight = 50;

			var reportsRectangle = new RectangleShape()
			{
				BorderColor = Color.White,
				BorderWidth = 1f,
				FillColor = new Color(32, 32, 32, 255),
				Style = RoundedRectanglePolygon.Style.Bottom,
				GridPosition = new GridLocation(0, 1),
				BoxAlpha = 128
			};

			controlsList = new ControlsListBox(ControlsListBox.Style.SingleColumn);
			controlsList.Margin = new Margin(10);
			controlsList.GridPosition = new GridLocation(0, 2);
			controlsList.SelectedBackgroundStyle = RoundedRectanglePolygon.Style.Normal;
			controlsList.UnselectedForegroundColor = Color.White;
			controlsList.ItemHeight = 50;

			dataGridGrid.Add(reportsGrid);
			dataGridGrid.Add(reportsRectangle);
			dataGridGrid.Add(controlsList);

			container.Add(dataGridGrid);
			container.Add(actionsGrid);

			// This background is added to the control before the content container.
			var contentBackground = new RectangleShape()
			{
				FillColor = Color.Black,
				BorderColor = Color.White,
				BorderWidth = 4f,
				BoxAlpha = 200
			};

			Add(contentBackground);

			Margin = new Margin(50);

			Add(container);

			Load();
		}

		/// <summary>
		/// Shows the signed-in user's grade as the cloud last gave it (at sign-in, and again on each
		/// View stats): a row with the grade's name and state, then a row for each of its rules with
		/// the user's value, the value required and whether it passes; a panel closed before shows
		/// again.
		/// </summary>
		public void Load()
		{
			var details = RenleLixCloudService.CurrentUserInfo?.GradeDetails;
			if (details == null)
				return;

			var grade = details.Grades[details.GradeIndex];
			var entries = new List<Entry> { new Entry { Type = grade.Name, Level = grade.State.ToString() } };
			foreach (var rule in grade.Rules)
			{
				// A rule names its definition by its index among the configuration's definitions.
				var definition = details.RuleDefinitions[rule.RuleIndex];
				entries.Add(new Entry { Type = definition.Name, Value = rule.UserValueString, RequiredValue = rule.ReferenceValueString, Level = rule.State.ToString() });
			}
			reportsGrid.ItemsSource = entries;
			IsVisible = true;
		}

		/// <summary>
		/// Date, Tag and Description can only be written. The renderers read Type, and the columns
		/// Value, RequiredValue and Level.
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
			public string Value { get; internal set; }
			public string RequiredValue { get; internal set; }
			public string Level { get; internal set; }
		}

		void CloseButton_ButtonClicked(object sender, EventArgs e)
		{
			// The panel is hidden, not removed, so setting IsVisible shows it again. The page's
			// modal state ends with it, as the other dialogs end theirs.
			IsVisible = false;
			WindowContainer.Instance.CurrentPage.UIManager.ResetModal();
		}

		/// <summary>
		/// The glyph is looked up as "Events_" + Type. Enum.Parse throws ArgumentException when no
		/// Glyphs member has that name, so every Type needs a matching glyph.
		/// </summary>
		void ListBox_RenderingItem(ListBox list, RenderingContext context, object item, Rectangle bounds, Color foreground, int rowIndex)
		{
			Entry entry = (Entry)item;

			context.DrawString(entry.Type, new Vector2(bounds.X + 36, bounds.Y),
				bounds, foreground, Assets.Fonts.NORMAL);

			// Draw event type glyph
			context.SetFont(Fonts.GLPYHS_LARGE);
			context.DrawText(((Glyphs)Enum.Parse(typeof(Glyphs), "Events_" + entry.Type)).ToString(),
				new Vector2(bounds.X + 8, bounds.Y + 4), foreground);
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
				context.DrawString(entry.Type, new Vector2(dataBounds.X + 34, dataBounds.Y),
					dataBounds, foreground, Assets.Fonts.NORMAL);
				// The value goes on a second line 18 px lower, in red small font, and only when it
				// is non-empty.
				if (!String.IsNullOrEmpty(value))
				{
					context.DrawString(value, new Vector2(dataBounds.X + 34, dataBounds.Y + 18),
						dataBounds, new Color(204, 44, 30, 255), Assets.Fonts.GRADEDIT_SMALL);
				}

				// Draw event type glyph

				String key = "Events_";
				// Any type starting with Strings.VIOLATION shares the single Events_Violation
				// glyph. Other types draw an Events_<Type> glyph where there is one (a grade's
				// rows have none).
				if (entry.Type.StartsWith (Strings.VIOLATION)) {
					key += "Violation";
				} else {
					key += entry.Type;
				}


				context.SetFont(Fonts.GLPYHS_LARGE);
				if (Enum.TryParse(key, out Glyphs glyph))
					context.DrawText(glyph.ToString(),
						new Vector2(cellBounds.X + 8, cellBounds.Y + 4), foreground);

			}
			else
			{
				// Columns 1 to 3 use default text rendering.
				base.OnCellRendering(grid, context, item, value, column, rowBounds, columnIndex, cellBounds, foreground);
			}
		}
	}
}
