/*
 * A search panel listing waypoints. Each text change restarts a stopwatch. A selection made within
 * the game's AirportSearchDelay milliseconds of the last keystroke opens a confirmation on the
 * main thread instead of raising SelectionChanged, and the answer goes to OnModalResult. The
 * rendering callback draws each entry as an AirportDefinition: a type glyph, the name, the long
 * name, a frequency and a distance, in units chosen by preference or by the entry. The close
 * button only hides the panel, and EnableFlightPlanEntry stores the inverse of its value in
 * showAirportsOnly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Alvatec.Input;
using Alvatec.InfiniteRunway.Core;
using Alvatec.Assets;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core.Exceptions;
using System.Collections.Concurrent;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using System.Linq;
using System.Diagnostics;

namespace Alvatec.InfiniteRunway
{
	public class ItemSearchControl : Grid
	{
		private ListBox airportList;
		private TextBlock searchBox;
		private TextBlock listTitleTextBlock;
		private Grid airportListPanel;
		private Button closeButton;

		private int smallImageGlyphFont;
		private int imageGlyphFont;
		private int largeFont;
		private int smallFont;

		private const int TEXT_CHANGED_DELAY_MS = 1000;

        private string lastSearch;
        /// <summary>
        /// Null until the first text change; the selection handler then treats the elapsed time as
        /// TimeSpan.MaxValue, so no confirmation is asked.
        /// </summary>
        private Stopwatch lastLetterTyped;

		private bool showAirportsOnly;

		private object workerThreadLock;
		private bool isSearchingAsync;
		private List<IWaypoint> searchResults;
		private bool searchPanelVisible;

		
		public event EventHandler SelectionChanged;
		public event EventHandler<LoadFlightPlanEventArgs> FlightPlanEntered;
		public event EventHandler SearchResultsShown;

		public bool SearchPanelVisible
		{
			get { return searchPanelVisible; }
		}

		public bool ShowAirportsOnly
		{
			// The setter discards its value; showAirportsOnly changes only through
			// EnableFlightPlanEntry.
			set { }
		}

		public ItemSearchControl()
		{
                     			
		}

		public override void Dispose()
		{
		}

		void closeButton_ButtonClicked(object sender, EventArgs e)
		{
			IsVisible = false;
		}

		#region Update loop
		public override void Update(float p)
		{
		}
		#endregion

		#region Airport searching
		private void FillAirportList(List<IWaypoint> sortedAirports, string search = null)
		{
		}

		#endregion

		#region Item search contro events
		void searchBox_TextChanged(object sender, EventArgs e)
		{
			// A fresh stopwatch per keystroke makes Elapsed measure from the latest keystroke, not
			// the first.
			lastLetterTyped = Stopwatch.StartNew();
		}		

		void doAsyncSearch() {
			

		}

		void worker_DoWork(object sender, DoWorkEventArgs e)
		{
			
		}

		void airportList_RenderingItem(ListBox list, RenderingContext context, object item, Rectangle itemBounds, Color foreground, int rowIndex)
		{
            const string noWaypoint = "NONE";
            const string npt = "NPT";

            // Only using airport sameple for all waypoint types
		    var airport = (AirportDefinition) item;
	        
            // If the waypoint type was provided show the type glyph
            if ((airport.Type != noWaypoint) && (!String.IsNullOrEmpty(airport.Type)))
	        {
		        context.SetFont(Fonts.GLPYHS_NORMAL);

				// The Contains checks run in this order, so a type containing both the airport and
				// VOR markers draws the airport glyph; a type matching none draws no glyph.
				if (airport.Type.Contains (App.WAYPOINT_TYPE_AIRPORT)) {
					context.DrawText (Glyphs.Airport0.ToString (),
								  new Vector2 (itemBounds.X + 12, itemBounds.Y + 16), foreground);
				} else if (airport.Type.Contains (App.WAYPOINT_TYPE_VOR)) {
					context.DrawText (Glyphs.VOR0.ToString (),
								  new Vector2 (itemBounds.X + 12, itemBounds.Y + 16), foreground);
				} else if (airport.Type.Contains (App.WAYPOINT_TYPE_NDB)) {
					context.DrawText (Glyphs.NDB0.ToString (),
								  new Vector2 (itemBounds.X + 12, itemBounds.Y + 16), foreground);
				} else if (airport.Type.Contains (App.WAYPOINT_TYPE_INTERSECTION)) {
					context.DrawText (Glyphs.Intersection0.ToString (),
								  new Vector2 (itemBounds.X + 12, itemBounds.Y + 16), foreground);
				}
	        }

            // Draw waypoint name
		    context.DrawString(airport.Name, new Vector2(itemBounds.X + 72, itemBounds.Y),
				itemBounds, foreground, largeFont);
            
			// The long name appears only when it differs from the name ignoring case, and its
			// position depends on whether rows are 42 pixels high. The next test is ordinal and
			// case-sensitive: for name "abc" and long name "ABC" the long name is skipped but the
			// name is drawn a second time on the right.
			if (!String.Equals(airport.Name, airport.LongName, StringComparison.InvariantCultureIgnoreCase))
			{
				context.DrawString(airport.LongName, ((list.ItemHeight == 42) ? new Vector2(itemBounds.X + 72, itemBounds.Y + 18) : new Vector2(itemBounds.X + 60, itemBounds.Y + 22)),
					itemBounds, foreground, smallFont);
			}
            
            // Only show name when they are different
            if (!String.Equals(airport.Name,airport.LongName))
			    context.DrawString(airport.Name, ((list.ItemHeight == 42) ? new Vector2(itemBounds.X + itemBounds.Width - 80, itemBounds.Y + 22) : new Vector2(itemBounds.X + 220, itemBounds.Y + 22)),
				itemBounds, foreground, smallFont);

			// When Type equals "NPT" ignoring case, the text "NPT" replaces the frequency label
			// and value.
			if (!String.IsNullOrEmpty(airport.Frequency))
				context.DrawString(!String.Equals(airport.Type, npt, StringComparison.CurrentCultureIgnoreCase) ? Strings.FREQUENCY + airport.Frequency : npt, new Vector2(itemBounds.X + itemBounds.Width - 280, itemBounds.Y + 22),
					itemBounds, foreground, smallFont);

			// Zero or negative distances draw nothing.
			if (airport.Distance > 0)
			{
				string distanceString = String.Empty;
				// The Miles display preference wins over the entry's own Units and converts the
				// distance as meters. Otherwise the entry's Units picks the conversion, and any
				// other unit leaves the string empty.
				if (Alvatec.InfiniteRunway.Utility.DisplayMeasurementUnitsLongPreference == Alvatec.InfiniteRunway.Coordinate.MeasurementUnits.Miles)
				     distanceString = Math.Round(UnitsSystem.ConvertDistanceToMetricStandards(UnitsSystem.MetricsUnits.Meters, airport.Distance), 2) +
						" " + Strings.SHORT_MILES;
				else if (airport.Units == Alvatec.InfiniteRunway.Coordinate.MeasurementUnits.Meters)
					distanceString = Math.Round(UnitsSystem.ConvertDistanceToMetricStandards(UnitsSystem.MetricsUnits.Meters, airport.Distance), 2) +
						" " + Strings.SHORT_METERS;
				else if (airport.Units == Alvatec.InfiniteRunway.Coordinate.MeasurementUnits.Kilometers)
					distanceString = Math.Round(UnitsSystem.ConvertDistanceToMetricStandards(UnitsSystem.MetricsUnits.Kilometers,
																					   airport.Distance),2) + " " + Strings.SHORT_KILOMETERS;
				else if (airport.Units == Alvatec.InfiniteRunway.Coordinate.MeasurementUnits.Miles)
					distanceString = Math.Round(UnitsSystem.ConvertDistanceToMetricStandards(UnitsSystem.MetricsUnits.Miles,
																					   airport.Distance),2) + " " + Strings.SHORT_MILES;
				else
					distanceString = "";
					// This call sits outside the else chain and runs after every branch, so the
					// empty-string case still calls DrawString.
					context.DrawString(distanceString, ((list.ItemHeight == 42) ? new Vector2(itemBounds.X + itemBounds.Width - 180, itemBounds.Y + 22) : new Vector2(itemBounds.X + itemBounds.Width - 180, itemBounds.Y + 22)),
						itemBounds, foreground, smallFont);
			}
		}

		void airportList_SelectedIndexChanged(object sender, EventArgs e)
		{
			// A null selection skips straight to raising SelectionChanged.
			if ( airportList.SelectedItem != null ) {
				// Before content is loaded, the list source is replaced by the sorted airports,
				// and FillAirportList is called with the last results and search text.
				if ( !IsContentLoaded ) {
					airportList.ItemsSource = InfiniteRunwayGame.Current.FontManager.SortedAirports;
					FillAirportList(searchResults,lastSearch);
				}
			
                TimeSpan time = lastLetterTyped != null ? lastLetterTyped.Elapsed : TimeSpan.MaxValue;
                // Example: with AirportSearchDelay 1000 and 400 ms since the last keystroke, the
                // dialog is queued and the method returns, so SelectionChanged is not raised here.
                if (time.TotalMilliseconds < InfiniteRunwayGame.Current.AirportSearchDelay) {
					// The delegate runs later on the main thread, so SelectedItem is read when the
					// dialog is built, not when this handler ran.
					on.App.InvokeOnMainThread(delegate(){
						CommonDialogs.ShowMessageBox(Strings.SEARCH_RESULT_CONFIRM + "\n\n" + 
													 airportList.SelectedItem, 
													 Strings.PLEASE_CONFIRM,
													 CommonDialogs.Buttons.YesNo, 
													 OnModalResult);
					});

			return;

				}
			}

			if ( SelectionChanged != null )
				SelectionChanged(this, new EventArgs());

		}

		private void LoadFlightPlan(bool append = false)
		{
		}

		public bool EnableFlightPlanEntry
		{
			// Setting true stores false in showAirportsOnly, and setting false stores true.
			set { showAirportsOnly = !value; }
		}
		#endregion

		void OnModalResult(ModalAlert.ModalAlertResult res) {
		}

		void OnFlightPlanModalResult(ModalAlert.ModalAlertResult res) {
		}
	}
}
