/*
 * Provides a search box over a dropdown list of airports and, optionally, other navigation
 * waypoints, and runs each lookup on a background worker after typing pauses. Each text edit
 * restarts a stopwatch. Update polls every frame and starts one worker once the text differs from
 * the last finished search and more than a second has passed since the last edit. The worker
 * stores its list in searchResults and clears isSearchingAsync under workerThreadLock, and the
 * next Update puts that list into the ListBox. Rows are drawn by item type, and picking a row
 * either raises SelectionChanged or, for the two flight-plan rows, raises FlightPlanEntered with
 * the typed text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Cloud;
using Alvatec.InfiniteRunway.Core;
using Alvatec.InfiniteRunway.Resources;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
	public partial class ItemSearchControl : Grid
	{
		/// <summary>
		/// Quiet period after the last keystroke before Update starts a search. If the last edit
		/// was at t=0, the first Update after t=1000 ms launches the worker.
		/// </summary>
		private const int TEXT_CHANGED_DELAY_MS = 1000;

		/// <summary>
		/// Read by FillAirportList. When true and the query contains a space, the two flight-plan
		/// action rows are added to the results.
		/// </summary>
		public bool EnableFlightPlanEntry { get; set; }

		/// <summary>
		/// Sets the dialog title to match the search scope. The same flag is passed to
		/// SearchNavdata by the constructor and by the worker.
		/// </summary>
		public bool ShowAirportsOnly
		{
			get { return showAirportsOnly; }
			set
			{
				showAirportsOnly = value;
				searchBox.EditPlaceholderColor = Color.White;

				if (showAirportsOnly)
				{
					searchBox.EditBoxDialogTitle = AppResources.ItemSearchControl_SearchAirports;
				}
				else
				{
					searchBox.EditBoxDialogTitle = AppResources.ItemSearchControl_SearchAirportsAndWaypoints;
				}
			}
		}

		public bool SearchPanelVisible
		{
			get { return airportListPanel.Visibility; }
		}

		/// <summary>
		/// Each event starts with an empty handler, so it can be raised without a null check.
		/// SelectionChanged passes the selected item as the sender, not this control.
		/// </summary>
		public event EventHandler SelectionChanged = (a, b) => { };

		public event EventHandler<LoadFlightPlanEventArgs> FlightPlanEntered = (a, b) => { };

		public event EventHandler SearchResultsShown = (a, b) => { };

		//=====================================================================

		private string lastSearch = string.Empty;
		/// <summary>
		/// Restarted by searchBox_TextChanged and read by Update to time the pause since the last
		/// edit.
		/// </summary>
		private Stopwatch lastLetterTyped = Stopwatch.StartNew();
		private bool showAirportsOnly = true;
		/// <summary>
		/// Guards lastSearch and isSearchingAsync, which both the UI thread and the background
		/// worker read and write.
		/// </summary>
		private object workerThreadLock = new object(); 
		//=====================================================================

		public ItemSearchControl()
		{
			// The layout loads under DPI scaling, and the static setting is then put back to
			// resolution scaling, so the later UIUtils calls run under the resolution setting.
			UIUtils.ScalingType = ScalingType.Dpi;
			var c = XamlLoader.Load("UI/Pages/ItemSearchControl.xml");
			UIUtils.ScalingType = ScalingType.Resolution;

			AddChild(0, 0, c.Children.First());

			imageGlyphFont = UIUtils.GetFontForCurrentDpi("RenleLix", Theme.TextSizes.Massive);
			smallImageGlyphFont = UIUtils.GetFontForCurrentDpi("RenleLix", Theme.TextSizes.ExtraLarge);
			extraSmallImageGlyphFont = UIUtils.GetFontForCurrentDpi("RenleLix", Theme.TextSizes.Normal);
			airportListPanel = c.FindControl("airportListPanel") as Grid;
			closeButton = c.FindControl("closeButton") as Button;
			closeButton.ButtonClicked += closeButton_ButtonClicked;
			closeButton.ShowBackground = false;
			closeButton.ShowOutline = false;
			closeButton.ImageGlyph = "\uE82E";
			closeButton.ImageGlyphFontSize = 20;
			closeButton.Visibility = false;

			airportList = c.FindControl("airportsListBox") as ListBox;
			airportList.SelectedIndexChanged += airportList_SelectedIndexChanged;
			airportList.RenderingItem += airportList_RenderingItem;

			searchBox = c.FindControl("searchTextBlock") as TextBlock;
			searchBox.FontSize = Theme.TextSizes.ExtraLarge;
			searchBox.LeftActionButton = new TextBlock.ActionButton(TextBlock.ActionButton.IconStyle.LookingGlass);
			searchBox.EditPlaceholderText = AppResources.ItemSearchControl_SearchAirports;
			searchBox.EditPlaceholderColor = Color.White;
			if (showAirportsOnly)
			{
				searchBox.EditBoxDialogTitle = AppResources.ItemSearchControl_SearchAirports;
			}
			else
			{
				searchBox.EditBoxDialogTitle = AppResources.ItemSearchControl_SearchAirportsAndWaypoints;
			}
			searchBox.ShowBackground = true;
			searchBox.IsEditable = true;
			searchBox.TextChanged += searchBox_TextChanged;

			largeFont = UIUtils.ScaleFont(ScalingType.Dpi, "SegoeWP", 15);
			smallFont = UIUtils.ScaleFont(ScalingType.Dpi, "SegoeWP", 13);

			listTitleTextBlock = c.FindControl("listTitleTextBlock") as TextBlock;
			listTitleTextBlock.FontSize = Theme.TextSizes.ExtraLarge;

			// Fills the list at startup with a query of null, passing the same limit of 30 that
			// the worker uses.
			List<IWaypoint> airports = InfiniteRunwayCore.Instance.AviationDataManager.SearchNavdata(ShowAirportsOnly, null, 30);

			FillAirportList(airports);

			// Points searchResults at the list now shown, so Update sees the two as equal and does
			// not redraw the list before the first search.
			searchResults = (airportList.ItemsSource as List<IWaypoint>);

			// The list stays hidden until a search runs.
			airportListPanel.Visibility = false;
		}

		public override void Dispose()
		{
			// The null check lets Dispose run more than once without failing.
			if (searchBox != null)
			{
				searchBox.TextChanged -= searchBox_TextChanged;
				searchBox = null;
			}

			base.Dispose();
		}

		/// <summary>
		/// Clearing the text fires TextChanged, which hides this button again.
		/// </summary>
		void closeButton_ButtonClicked(object sender, System.EventArgs e)
		{
			airportListPanel.Visibility = false;
			searchBox.Text = string.Empty;
		}

		public override void Update(float p)
		{
			lock (workerThreadLock)
			{
				// The comparison is exact and case-sensitive, so any change in the text, including
				// case, counts as a new query. A search that is still running blocks a new one.
				if (lastSearch.CompareTo(searchBox.Text) != 0 && isSearchingAsync == false)
				{
					if (lastLetterTyped.ElapsedMilliseconds > TEXT_CHANGED_DELAY_MS)
					{
						doAsyncSearch();
					}
				}
			}

			// Reached only once the worker has stored its list. The reference check means each new
			// list is applied to the ListBox once.
			if (!isSearchingAsync)
			{
				if (airportList.ItemsSource != searchResults)
				{
					// Passes the current text so the method can add the flight-plan rows and word
					// the empty-results message.
					FillAirportList(searchResults, searchBox.Text);
				}
			}

			base.Update(p);
		}

		/// <summary>
		/// Raises SearchResultsShown before anything else, then shows the panel. The panel is
		/// hidden again only when the list is empty and the search text is blank.
		/// </summary>
		void FillAirportList(List<IWaypoint> sortedAirports, string search = null)
		{
			SearchResultsShown(this, System.EventArgs.Empty);

			var airportStopwatch = Stopwatch.StartNew();

			// Both rows go in at index 0, so after the second insert "add to flight plan" is first
			// and "replace flight plan" is second. The given list is changed in place, and that
			// list is also searchResults.
			if (EnableFlightPlanEntry && search.Contains(' '))
			{
				sortedAirports.Insert(0, new UserWaypoint() { Name = AppResources.FlightPlan_ReplaceFlightPlan });
				sortedAirports.Insert(0, new UserWaypoint() { Name = AppResources.FlightPlan_AddToFlightPlan });
			}

			airportList.ItemsSource = sortedAirports;
			airportStopwatch.Restart();
			airportList.ItemHeight = UIUtils.ScaleForCurrentDPI(70);
			// Counted after the insert, so the two action rows alone make the list non-empty.
			var noResults = sortedAirports.Count() == 0;
			airportListPanel.Visibility = true;

			if (noResults)
			{
				if (string.IsNullOrWhiteSpace(search))
				{
					airportListPanel.Visibility = false;
				}
				else
				{
					listTitleTextBlock.Text = string.Format(AppResources.ItemSearchControl_NoResultsFor, search);
					listTitleTextBlock.Visibility = true;
				}
			}
		}

		/// <summary>
		/// The button shows only while there is text. Restarting the stopwatch here is what delays
		/// the search in Update.
		/// </summary>
		void searchBox_TextChanged(object sender, System.EventArgs e)
		{
			if (searchBox.Text.Length > 0)
			{
				closeButton.Visibility = true;
			}
			else
			{
				closeButton.Visibility = false;
			}

			lastLetterTyped.Restart();
		}

		/// <summary>
		/// The flag is set under the lock before the worker starts, so a second Update cannot start
		/// another worker.
		/// </summary>
		private void doAsyncSearch()
		{
			lock (workerThreadLock)
			{
				if (!isSearchingAsync)
				{
					// The panel and its title are hidden while the worker runs, and
					// FillAirportList shows the panel again.
					airportListPanel.Visibility = false;
					listTitleTextBlock.Visibility = false;
					BackgroundWorker wk = new BackgroundWorker();
					wk.DoWork += wk_DoWork;

					isSearchingAsync = true;

					wk.RunWorkerAsync();
				}
			}
		}

		/// <summary>
		/// Runs on the worker thread. The list is stored before lastSearch and the flag are set, so
		/// Update applies it only after the flag is cleared.
		/// </summary>
		void wk_DoWork(object sender, DoWorkEventArgs e)
		{
			var input = searchBox.Text;
			searchResults = InfiniteRunwayCore.Instance.AviationDataManager.SearchNavdata(ShowAirportsOnly, input.Trim(), 30);

			lock (workerThreadLock)
			{
				// Records the text that was actually searched. If the user typed during the
				// search, Update sees a difference and searches again.
				lastSearch = input;
				isSearchingAsync = false;
			}
		}


		/// <summary>
		/// Draws one list row. Airports get a coloured icon, ICAO code, shortened name, elevation,
		/// live weather and an Active ATC label. Other waypoints get a type icon or label, their
		/// name and a second detail line.
		/// </summary>
		void airportList_RenderingItem(ListBox list, RenderingContext context, object item, Microsoft.Xna.Framework.Rectangle itemBounds, Microsoft.Xna.Framework.Color foreground, int rowIndex)
		{
			var airport = (item as AirportDefinition);

			if (airport != null)
			{
				var isAirportAccessible = InfiniteRunwayGame.Instance.CloudService.IsLocationAvailable(airport.Location.Latitude, airport.Location.Longitude);
				var isSelectedItem = list.SelectedItem != null ? list.SelectedItem.Equals(item) : false;

				var opacity = 1.0f;
				// && binds tighter than ||, so the row is dimmed when the location is unavailable,
				// or when live mode is on and the airport's class is not available.
				if (CloudService.LiveMode && airport != null && !InfiniteRunwayGame.Instance.CloudService.IsAirportAvailable(airport.AirportClass) || !isAirportAccessible)
				{
					opacity = 0.25f;
				}
				// Paired with context.Pop at the end of the airport branch.
				context.PushOpacity(opacity);

				var iconColor = Theme.UncontrolledAirportColor;
				if (airport != null && airport.IsTowered)
				{
					iconColor = Theme.ControlledAirportColor;
				}

				// The icon is a square 75% of the row height, with left padding of one fifth of
				// the height, centred vertically. For a 70 px row that is a 52 px icon, 14 px
				// padding and a 9 px top offset.
				var iconSize = (int)(itemBounds.Height * 0.75f);
				var topPadding = UIUtils.ScaleForCurrentDPI(0);
				var leftPadding = itemBounds.Height / 5;
				var iconBounds = new Rectangle(itemBounds.X + leftPadding, itemBounds.Y + (itemBounds.Height - iconSize) / 2, iconSize, iconSize);
				if (!isAirportAccessible)
				{
					context.DrawString("\uE812", ref iconBounds, smallImageGlyphFont, Color.LightGray, VerticalAlignment.Middle, HorizontalAlignment.Middle);
				}
				else
				{
					// Two glyphs are drawn into the same bounds, a coloured one first and then a
					// black one on top.
					context.DrawString("\uE84A", ref iconBounds, imageGlyphFont, iconColor, VerticalAlignment.Middle, HorizontalAlignment.Middle);
					context.DrawString("\uE851", ref iconBounds, imageGlyphFont, Color.Black, VerticalAlignment.Middle, HorizontalAlignment.Middle);
				}


				if (CloudService.LiveMode && isAirportAccessible)
				{
					var combinedInfo = iconBounds;

					var report = InfiniteRunwayGame.Instance.WeatherManagerService.GetWeatherReport(airport.Id);
					InfiniteRunwayGame.Instance.WeatherManagerService.WeatherUtils.DrawAirportWeatherStatus(context, report, combinedInfo, true);
				}

				var elevation = string.Format("{0}ft", (int)airport.ElevationInFeet);
				var elevationSize = context.MeasureString(smallFont, elevation);
				// The elevation is grey unless the row is selected, when it uses the row's
				// foreground colour.
				var elevationColor = isSelectedItem ? foreground : new Color(128, 128, 128);

				var airportNameSize = context.MeasureString(largeFont, airport.ICAO);
				// The ICAO code sits above the row's vertical centre, and the name and elevation
				// sit below it.
				context.DrawString(airport.ICAO, iconBounds.Right + leftPadding, (int)(itemBounds.Center.Y - airportNameSize.Y - topPadding), largeFont, foreground);
				if (airport.Status == AirportPackageStatus.Removed)
				{
					context.DrawString("\uE880", (int)(iconBounds.Right + leftPadding + airportNameSize.X + UIUtils.ScaleForCurrentDPI(10)), (int)(itemBounds.Center.Y - airportNameSize.Y - topPadding + UIUtils.ScaleForCurrentDPI(6)), extraSmallImageGlyphFont, foreground);
				}
				var airportIDSize = context.MeasureString(smallFont, airport.ICAO);
				//----draw elevation here
				if (isAirportAccessible)
				{
					context.DrawString(elevation, itemBounds.Right - elevationSize.X - topPadding, itemBounds.Center.Y + topPadding, smallFont, elevationColor);
				}


				var airportDescription = airport.Name;
				// Names of 25 characters or more are cut to 25, trimmed and given "...". A
				// 30-character name becomes 25 characters plus the dots, and an exactly
				// 25-character name also gets the dots.
				if (airportDescription.Length >= 25)
				{
					airportDescription = airportDescription.Substring(0, Math.Min(25, airportDescription.Length)).Trim() + "...";
				}
				context.DrawString(airportDescription, iconBounds.Right + leftPadding, itemBounds.Center.Y + topPadding, smallFont, foreground);


				// The label appears in live mode when any active ATC facility's AirportName equals
				// this airport's ICAO code.
				if (CloudService.LiveMode && RenleLixCloudService.ActiveATCFacilities != null && RenleLixCloudService.ActiveATCFacilities.Where(x => x.AirportName == airport.ICAO).ToList().Any())
				{
					var statusText = string.Empty;

					statusText = string.Format(" Active ATC");
					var statusSize = context.MeasureString(smallFont, statusText);

					context.DrawString(statusText, (int)(itemBounds.Right - statusSize.X - UIUtils.ScaleForCurrentResolution(3)), itemBounds.Y + topPadding, smallFont, Color.LightGreen);
				}

				context.Pop();
			}
			else
			{
				var iconSize = (int)(itemBounds.Height * 0.75f);
				var fontColor = Color.White;
				var leftPadding = UIUtils.ScaleForCurrentDPI(20);
				var iconBounds = new Rectangle();
				var topPadding = UIUtils.ScaleForCurrentDPI(0);
				// Overrides the DPI-scaled padding above with one fifth of the row height,
				// matching the airport rows.
				leftPadding = itemBounds.Height / 5;

				var navItem = item as IWaypoint;

				iconBounds = new Rectangle(itemBounds.X + leftPadding, itemBounds.Y + (itemBounds.Height - iconSize) / 2, iconSize, iconSize);
				// Type tests run in order. A waypoint that matches none of them draws no icon, but
				// its text is still drawn.
				if ((navItem as Fix) != null)
				{
					context.DrawString("\uE871", ref iconBounds, imageGlyphFont, Color.White, VerticalAlignment.Middle, HorizontalAlignment.Middle);
				}
				else if ((navItem as VOR) != null)
				{
					context.DrawString("VOR", ref iconBounds, smallFont, Color.White, VerticalAlignment.Middle, HorizontalAlignment.Middle);
				}
				else if ((navItem as VOR) != null)
				{
					context.DrawString("WPT", ref iconBounds, smallFont, Color.White, VerticalAlignment.Middle, HorizontalAlignment.Middle);
				}
				else if ((navItem as Airway) != null)
				{
					context.DrawString("AWY", ref iconBounds, smallFont, Color.White, VerticalAlignment.Middle, HorizontalAlignment.Middle);
				}
				else if ((navItem as NDB) != null)
				{
					context.DrawString("\uE870", ref iconBounds, imageGlyphFont, Color.White, VerticalAlignment.Middle, HorizontalAlignment.Middle);
				}

				context.DrawString(navItem.Name, iconBounds.Right + leftPadding, itemBounds.Top + topPadding, smallFont, foreground);

				if ((navItem as Airway) != null)
				{
					Airway anAirway = (navItem as Airway);
					context.DrawString(string.Format("{0} -> {1}", anAirway.StartID, anAirway.EndID), iconBounds.Right + leftPadding, itemBounds.Center.Y + topPadding, smallFont, foreground);
				}
				else if ((navItem as UserWaypoint) != null)
				{
					// For the flight-plan rows, the second line shows the typed route in upper
					// case, fitted to the control's width beyond the icon.
					var waypointsString = context.GetNonWrappableText(smallFont, searchBox.Text.ToUpper(), Bounds.Width - (iconBounds.Right + leftPadding));

					context.DrawString(waypointsString, iconBounds.Right + leftPadding, itemBounds.Center.Y + topPadding, smallFont, foreground);
				}
				else
				{
					context.DrawString(navItem.Location.ToShortString(), iconBounds.Right + leftPadding, itemBounds.Center.Y + topPadding, smallFont, foreground);
				}
			}
		}

		/// <summary>
		/// Only the injected action rows are UserWaypoint items here. When a flight plan already
		/// has waypoints the user is asked first, and nothing happens unless they confirm.
		/// </summary>
		void airportList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (airportList.SelectedItem is UserWaypoint)
			{
				// Checked with StartsWith against the replace label, so every other UserWaypoint
				// is handled as "add".
				if ((airportList.SelectedItem as UserWaypoint).Name.StartsWith(AppResources.FlightPlan_ReplaceFlightPlan))
				{
					if (InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.Waypoints.Count != 0)
					{
						ModalAlert.Show(AppResources.Global_Warning, AppResources.FlightPlan_ReplaceCurrentFlightPlanPrompt, AppResources.Global_Confirm, AppResources.Global_Cancel,
							(res) =>
							{
								if (res == ModalAlert.ModalAlertResult.Left)
								{
									LoadFlightPlan();
								}
							});
					}
					else
					{
						LoadFlightPlan();
					}
				}
				else
				{
					if (InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.Waypoints.Count != 0)
					{
						ModalAlert.Show(AppResources.Global_Warning, AppResources.FlightPlan_AddToCurrentFlightPlanPrompt, AppResources.Global_Confirm, AppResources.Global_Cancel,
							(res) =>
							{
								if (res == ModalAlert.ModalAlertResult.Left)
								{
									LoadFlightPlan(true);
								}
							});
					}
					else
					{
						// With an empty plan, adding loads without appending.
						LoadFlightPlan();
					}
				}
			}
			else
			{
				SelectionChanged(airportList.SelectedItem, System.EventArgs.Empty);
			}
		}

		/// <summary>
		/// Sends the raw search text as the waypoint string. Setting lastSearch to the same text
		/// keeps Update from starting a search for it.
		/// </summary>
		private void LoadFlightPlan(bool append = false)
		{
			FlightPlanEntered(this, new LoadFlightPlanEventArgs()
			{
				Waypoints = searchBox.Text,
				Append = append
			});
			lastSearch = searchBox.Text;
			isSearchingAsync = false;
			airportListPanel.Visibility = false;
		}

		private ListBox airportList;
		private TextBlock searchBox;
		private TextBlock listTitleTextBlock;
		private Grid airportListPanel;
		private Button closeButton;
		private int smallImageGlyphFont;
		private int extraSmallImageGlyphFont;
		private int imageGlyphFont;
		private int largeFont;
		private int smallFont;
		private bool isSearchingAsync;
		private List<IWaypoint> searchResults;
	}
}
