/*
 * Shows details for the object selected on the map, using controls loaded by name from an XML
 * page. Setting SelectedObject redraws the panel. An ATC aircraft shows its filed flight plan,
 * which can be copied into the user's own plan. Any other object shows waypoint info, and an
 * airport also shows its runways and, when the ATC world is online, its METAR. A cached report is
 * shown at once; otherwise one download is started, and the result arrives through the world's
 * WeatherUpdateReceived event. That event is subscribed in the constructor and removed in Dispose.
 */
using System;
using System.Linq;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
	class MapInfoControl : Grid
	{
		private DataGrid flightPlanDataGrid;
		object selectedObject;
		Grid atcAircraftInfo;
		Grid waypointInfoGrid;
		Grid runwaysGrid;
		Grid weatherGrid;
		TextBlock rawMetarTextBlock;
		ListBox atcFlightPlanListBox;
		Button copyFlightPlanButton;
		/// <summary>
		/// Set when a download starts and cleared when any weather update arrives. While it is set,
		/// picking another uncached airport starts no new request, and its text stays
		/// "Unavailable".
		/// </summary>
		bool weatherRequestPending = false;
		ListBox runwaysListbox;

		public object SelectedObject
		{
			get
			{
				return selectedObject;
			}
			// Every assignment redraws the panel, even when the same object is assigned again.
			set
			{
				selectedObject = value;
				UpdateSelectedObject();
			}
		}

		private void UpdateSelectedObject()
		{
			if (this.SelectedObject is MapControl.ATCAircraftWaypoint)
			{
				this.atcAircraftInfo.Visibility = true;
				this.waypointInfoGrid.Visibility = false;
				this.atcAircraftInfo.DataContext = this.SelectedObject;

				var aicraft = (this.SelectedObject as MapControl.ATCAircraftWaypoint).Airplane;
				// The flight strip is looked up by the airplane's ID. An empty waypoint list
				// counts the same as no plan.
				var fs = ATCFlightStripsManager.GetFlightStrip(aicraft.ID);
				if (fs != null && fs.FlightPlan != null && fs.FlightPlan.Waypoints != null && fs.FlightPlan.Waypoints.Any())
				{
					this.atcFlightPlanListBox.ItemsSource = fs.FlightPlan.Waypoints;
					this.copyFlightPlanButton.Enabled = true;
				}
				else
				{
					// A one-line placeholder list stands in for the plan, and copying is disabled
					// because there is nothing to copy.
					this.atcFlightPlanListBox.ItemsSource = new string[] { "No Flight Plan Filed" };
					this.copyFlightPlanButton.Enabled = false;
				}
			}
			else
			{
				this.atcAircraftInfo.Visibility = false;
				this.waypointInfoGrid.Visibility = true;
				this.waypointInfoGrid.DataContext = this.SelectedObject;
				// Weather stays hidden unless the ATC world is online below.
				this.weatherGrid.Visibility = false;
				if (this.SelectedObject is AirportDefinition)
				{
					var airport = this.SelectedObject as AirportDefinition;
					runwaysGrid.Visibility = true;
					runwaysListbox.ItemsSource = airport.Runways;
					// The first runway is preselected, so the runway list always draws one row as
					// selected.
					this.runwaysListbox.SelectedIndex = 0;
					// The text is reset before any lookup, so a report from the previous airport
					// never stays on screen.
					this.rawMetarTextBlock.Text = "Unavailable";
					this.rawMetarTextBlock.Foreground = Microsoft.Xna.Framework.Color.White;
					if (InfiniteRunwayCore.Instance.ATCManager != null && InfiniteRunwayCore.Instance.ATCManager.World.ConnectionState == ConnectionState.Online)
					{
						this.weatherGrid.Visibility = true;
						// A null report means none is cached yet, which leads to a download
						// request below.
						var weatherReport = InfiniteRunwayCore.Instance.ATCManager.GetWeatherReport(airport.ICAO);

						if (weatherReport != null)
						{
							this.ShowWeatherReport(weatherReport);
						}
						else
						{
							if (!this.weatherRequestPending)
							{
								this.rawMetarTextBlock.Foreground = Microsoft.Xna.Framework.Color.White;
								this.rawMetarTextBlock.Text = "Downloading...";
								this.weatherRequestPending = true;
								InfiniteRunwayCore.Instance.ATCManager.DownloadWeatherUpdates(new string[] { airport.ICAO });
							}
						}
					}
				}
				else
				{
					this.runwaysGrid.Visibility = false;
					// The runway source is cleared so runways from a previous airport are not
					// kept.
					this.runwaysListbox.ItemsSource = null;
				}
			}
		}

		public MapInfoControl ()
		{
			var page = XamlLoader.LoadPage ("UI/Pages/MapInfoControl.xml");

			this.atcAircraftInfo = page.FindControl("atcAircraftInfo") as Grid;
			atcAircraftInfo.Visibility = false;

			this.atcFlightPlanListBox = page.FindControl("atcFlightPlanListBox") as ListBox;

			this.copyFlightPlanButton = page.FindControl("copyFlightPlanButton") as Button;
			this.copyFlightPlanButton.ButtonClicked += copyFlightPlanButton_ButtonClicked;

			this.waypointInfoGrid = page.FindControl("waypointInfoGrid") as Grid;

            this.runwaysListbox = page.FindControl("runwaysListbox") as ListBox;
            this.runwaysListbox.RenderingItem += runwaysListbox_RenderingItem;
            this.runwaysListbox.ItemHeight = UIUtils.ScaleForCurrentResolution(35);
			
			this.weatherGrid = page.FindControl("weatherGrid") as Grid;
			weatherGrid.Visibility = false;

			this.rawMetarTextBlock = page.FindControl("rawMetarTextBlock") as TextBlock;
			this.rawMetarTextBlock.VerticalTextAlignment = VerticalAlignment.Top;

			runwaysGrid = page.FindControl("runwaysGrid") as Grid;

			// The subscription happens only if the ATC manager and its world exist when the
			// control is built.
			if (InfiniteRunwayCore.Instance.ATCManager != null && InfiniteRunwayCore.Instance.ATCManager.World != null)
			{
				InfiniteRunwayCore.Instance.ATCManager.World.WeatherUpdateReceived += World_WeatherUpdateReceived;
			}

			// Only the page's first root child is placed into this grid, at cell 0,0.
			this.AddChild(0, 0, page.Children.First());
		}

		#region cleanup
		public override void Dispose()
		{
			if (InfiniteRunwayCore.Instance.ATCManager != null && InfiniteRunwayCore.Instance.ATCManager.World != null)
			{
				// Unsubscribing stops the world's event from holding a reference to this control
				// and calling it after disposal.
				InfiniteRunwayCore.Instance.ATCManager.World.WeatherUpdateReceived -= World_WeatherUpdateReceived;
			}
			base.Dispose();
		}
		#endregion

		void copyFlightPlanButton_ButtonClicked(object sender, EventArgs e)
		{
			// Edits the current situation's plan object in place. If the selected aircraft has no
			// usable strip, the plan is left as it was.
			var fp = InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan;
			var aicraftWaypoint = this.SelectedObject as MapControl.ATCAircraftWaypoint;
			if (aicraftWaypoint != null && aicraftWaypoint.Airplane != null)
			{
				var fs = ATCFlightStripsManager.GetFlightStrip(aicraftWaypoint.ID);
				if (fs != null && fs.FlightPlan != null && fs.FlightPlan.Waypoints != null)
				{
					fp.Load(fs.FlightPlan.Waypoints, true);
				}
			}
			InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan = fp;
			// With three or more waypoints, the leg to Waypoints[1] is activated; with two or
			// fewer, no leg is activated.
			if (fp.Waypoints.Count > 2)
			{
				fp.ActivateLeg(fp.Waypoints[1]);
			}
		}

		/// <summary>
		/// Draws the plan's next waypoint in the magenta shade and centers the text vertically in
		/// its row. For example, a row 35 high with text 15 high starts drawing 10 below the row's
		/// top.
		/// </summary>
		private void flightPlanDataGrid_CellRendering(DataGrid grid, RenderingContext context, object item, string value, DataGridColumnDefinition columnDefinition, Rectangle rowBounds, int columnIndex, Rectangle cellBounds, Color foreground)
		{
			var wpt = item as Waypoint;

			if (InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.NextWaypoint != null &&
				InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.NextWaypoint.Equals(wpt))
			{
				foreground = new Color(255, 69, 248);
			}

			var size = context.MeasureString(grid.Font, value);
			context.DrawString(grid.Font, 
				new Vector2(cellBounds.X, (int)(rowBounds.Y + (rowBounds.Height - size.Y) / 2)), 
				foreground, value);
		}

		/// <summary>
		/// The runway ends are always drawn in the foreground color, while surface and dimensions
		/// are grey unless the row is selected. Items that are not runways draw nothing.
		/// </summary>
		void runwaysListbox_RenderingItem (ListBox list, RenderingContext context, object item, Rectangle bounds, Color foreground, int rowIndex)
        {
			var runway = item as RunwayDefinition;
			var isSelectedItem = list.SelectedItem != null && list.SelectedItem.Equals (item);
			var color = isSelectedItem? foreground : new Color(92, 92, 92);
            if (runway != null)
            {
                var emphasisFont = UIUtils.GetFontForCurrentResolution("Consolas", 11);
                context.DrawString(emphasisFont, new Vector2(bounds.X, bounds.Y),
				                   foreground, String.Format("{0} - {1}", runway.LowEnd.Identifier, runway.HighEnd.Identifier));

                var surface = String.Format("{0}", runway.Surface);
                var surfaceSize = context.MeasureString(emphasisFont, surface);
				// Right-aligned with a 2-pixel margin. The dimensions line below starts 2 pixels
				// above the bottom of the surface text.
				context.DrawString(emphasisFont, 
					new Vector2(bounds.Right - surfaceSize.X - 2, bounds.Y), 
					color, surface);

                var normalFont = UIUtils.GetFontForCurrentResolution("Consolas", 10);
				// Length and width are converted from meters to feet, and the int cast truncates
				// the fraction.
				var dimensions = String.Format("{0} x {1}ft", (int)FlightSimUtils.ConvertMetersToFeet(runway.Length), 
					                (int)FlightSimUtils.ConvertMetersToFeet(runway.Width));
                var dimensionsSize = context.MeasureString(normalFont, dimensions);
				context.DrawString(normalFont, new Vector2(bounds.Right - dimensionsSize.X - 2, bounds.Y + surfaceSize.Y - 2),
				                   color, dimensions);
            }
        }

		void World_WeatherUpdateReceived (object sender, WeatherUpdateReceivedEventArgs e)
		{
			// The flag is cleared even when the update has nothing for the selected airport.
			this.weatherRequestPending = false;

			if (this.SelectedObject is AirportDefinition)
			{
				AirportDefinition airport = this.SelectedObject as AirportDefinition;
				// Only the report's ICAO is uppercased before comparing; the first match wins.
				var metar = e.WeatherReports.Where (x => x.ICAO.ToUpper () == airport.ICAO).FirstOrDefault ();
				if (metar != null)
					this.ShowWeatherReport (metar);
			}
		}

		/// <summary>
		/// Any status other than Available leaves "Unavailable" in white. Otherwise the raw METAR
		/// is shown, colored by visibility in miles: below 1, 1 to under 3, 3 to under 5, and 5 or
		/// more each get their own color. For example, 2.5 miles gives (255, 184, 158).
		/// </summary>
		private void ShowWeatherReport (WeatherReport weatherReport)
		{
			this.rawMetarTextBlock.Text = "Unavailable";
			this.rawMetarTextBlock.Foreground = Microsoft.Xna.Framework.Color.White;

			if (weatherReport.Status == WeatherReportStatus.Available)
			{
				this.rawMetarTextBlock.Text = weatherReport.RawData;

				float vis= FlightSimUtils.ConvertMetersToMiles(weatherReport.Visibility);
				if (vis < 1 )
				{
					this.rawMetarTextBlock.Foreground = new Microsoft.Xna.Framework.Color (255, 58, 58);
				}
				else if (vis < 3 ) 
				{
					this.rawMetarTextBlock.Foreground = new Microsoft.Xna.Framework.Color (255, 184, 158);
				}
				else if (vis < 5 )
				{
					this.rawMetarTextBlock.Foreground = new Microsoft.Xna.Framework.Color (103, 203, 252);
				}
				else 
				{
					this.rawMetarTextBlock.Foreground = Microsoft.Xna.Framework.Color.LightGreen;
				}
			}
		}
	}
}
