/*
 * Builds, entirely in the constructor, a read-only view of one logbook entry. A white-bordered
 * black rectangle with a 50-pixel margin is added first. A proportional container follows, holding
 * a header grid with the route, duration, weekday and start time, then a DataGrid added with no
 * columns or items, then an event table with three columns whose rows are converted from
 * entry.Events. Only the event table is kept in a field; the other children are reached only
 * through the control tree.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Assets;
using Alvatec.Framework;
using Alvatec.Logbook;
using Background = Alvatec.Assets.Background;
using Alvatec.Input;
using Glyphs = Alvatec.Assets.Glyphs;

namespace Alvatec.InfiniteRunway
{
	public class FlightDetailsControl : Grid
	{
		private DataGrid eventDataGrid;

		public FlightDetailsControl(LogbookEntryDataModel entry)
		{
			Grid container = new Grid(new GridLayout(GridLayout.Mode.Proportional, GridLayout.Mode.Proportional)) { GridPosition = new GridLocation(0, 0) };

			RectangleShape rs = new RectangleShape()
			{
				BorderColor = Color.White,
				BorderWidth = 4f,
				FillColor = Color.Black,
				Margin = new Margin(50)
			};
			Add(rs);
			Add(container);

			DataGrid dataGrid = new DataGrid() { Margin = new Margin(10), GridPosition = new GridLocation(0, 0) };

			var details = entry.Details;

			TextBlock title = new TextBlock()
			{
				Text = details.StartAirport + " to " + details.EndAirport,
				GridPosition = new GridLocation(0, 0),
				Margin = new Margin(10),
				Alignment = TextAlignment.Left
			};

			var grid = new Grid();
			grid.AddColumnDefinition(new ColumnDefinition());
			grid.AddColumnDefinition(new ColumnDefinition());
			grid.AddColumnDefinition(new ColumnDefinition());

			// A null Hours shows "Unknown"; an empty string is not null and shows as a blank cell.
			var durationText = details.Hours != null ? details.Hours : "Unknown";
			TextBlock duration = new TextBlock()
			{
				Text = durationText,
				GridPosition = new GridLocation(0, 1),
				Font = Assets.Fonts.NORMAL_LIGHT,
				Margin = new Margin(20, 20, 20, 10),
				ForegroundColor = new Color(227, 227, 227, 255)
			};

			// Enum ToString gives the English weekday name, e.g. "Tuesday", whatever the current
			// culture.
			TextBlock day = new TextBlock()
				{
					Text = details.DateOfFlights.DayOfWeek.ToString(),
					GridPosition = new GridLocation(1, 1),
					Font = Assets.Fonts.NORMAL_LIGHT,
					Margin = new Margin(20, 20),
					ForegroundColor = new Color(227, 227, 227, 255)
				};

			// Unlike the weekday, the short time string follows the current culture's time format.
			var hourText = details.TimeOfFlights.ToShortTimeString();
			TextBlock hour = new TextBlock()
				{
				Text = hourText,
					GridPosition = new GridLocation(2, 1),
					Font = Assets.Fonts.NORMAL_LIGHT,
					Margin = new Margin(20, 20, 20, 10),
					ForegroundColor = new Color(227, 227, 227, 255)
				};

			dataGrid.GridPosition = new GridLocation(0, 0);

			grid.Add(title);
			grid.Add(duration);
			grid.Add(day);
			grid.Add(hour);
			container.Add(grid);
			container.Add(dataGrid);

			eventDataGrid = new DataGrid()
			{
				Margin = new Margin(10),
				GridPosition = new GridLocation(0, 1)
			};
			// Each column has weight 1.0, so each takes a third of the table width.
			var eventColumn = new DataGridTextColumn(GridUnit.Relative, 1.0f);
			var dateColumn = new DataGridTextColumn(GridUnit.Relative, 1.0f);
			var details1Column = new DataGridTextColumn(GridUnit.Relative, 1.0f);
			eventDataGrid.Columns.Add(eventColumn);

			eventDataGrid.Columns.Add(dateColumn);

			eventDataGrid.Columns.Add(details1Column);

			// One row per event, in the same order; with zero events the table is empty, and a
			// null Events array throws here.
			var items = new FlightEventDataModel[entry.Events.Length];

			for (int i = 0; i < entry.Events.Length; i++) {
				var item = entry.Events [i];

				var flightEvent = new FlightEventDataModel ();
				flightEvent.Date = item.Timestamp;
				flightEvent.EventType = item.EventType.ToString();
				flightEvent.Details = item.Details;
				items [i] = flightEvent;
			}

			eventDataGrid.ItemsSource = items;

			container.Add(eventDataGrid);
		}
	}
}
