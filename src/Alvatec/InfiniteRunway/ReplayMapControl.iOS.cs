/*
 * Draws the map for playing back a recorded session. It puts a summary of the loaded recording in
 * the corner, colors aircraft and their labels by the filter list, and traces the recorded track
 * of each filtered aircraft. Tapping aircraft opens a context menu with a filter entry for each
 * aircraft and, unless the recording is a Pilot recording, an info entry too. Choosing an entry
 * either filters through ReplayPage or shows an info popup, so ReplayPage must be set before menu
 * actions run. LocateAirplane recenters the map and starts a stopwatch that DrawTrafficAircraft
 * reads to flash a ring around that aircraft for about three seconds.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.Core;
using Alvatec.InfiniteRunway.UI;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace Alvatec.InfiniteRunway
{
	public class ReplayMapControl : MapControl
	{
		/// <summary>
		/// When this list is non-empty, listed aircraft draw violet with their recorded track and
		/// all others draw gray; when it is empty every aircraft keeps its normal color.
		/// </summary>
		public List<Guid> FilteredUsers { get; set; }
		public ReplayMapControl() : base()
		{
			FilteredUsers = new List<Guid>();
			// Both the filter entries and the info entries built in ProcessTappedItems arrive here
			// through the one shared menu.
			contextMenu.ItemClicked += ContextMenu_ItemClicked;
			EnableMapItemInfo = true;
		}
        /// <summary>
        /// The info popup is created only on the first info request, so it may still be null here.
        /// </summary>
        public override void Dispose()
        {
            if (infoControl != null)
            {
                infoControl.Dispose();
            }
            base.Dispose();
        }
		protected override void InitializeSettingsMenuItems()
		{
			// Each label names the toggle that a click would perform, and the order matters
			// because the click handler treats index 5, "Clear Filters", as the replay-only
			// action.
			settingsContextMenu.ItemsSource = new string[] { Settings.ShowFixes ? "Hide Fixes" : "Show Fixes",
				Settings.ShowNavaids? "Hide Navaids" : "Show Navaids",
				Settings.HideAirspaces ? "Show Airspaces" : "Hide Airspaces",
				Settings.HideNonILSApproaches ? "Show GPS Approaches" : "Hide GPS Approaches",
				Settings.HideUncontrolledAirports? "Show Uncontrolled Airports" : "Hide Uncontrolled Airports",
				"Clear Filters"};
		}

		protected override void settingsContextMenu_MenuItemClicked(object sender, EventArgs e)
		{
			// The base handler still runs afterwards for every index, including this one.
			if (settingsContextMenu.SelectedIndex == 5)
			{
				ReplayPage.ClearFilters();
			}
			base.settingsContextMenu_MenuItemClicked(sender, e);
		}
		/// <summary>
		/// Only tapped ATCAircraftWaypoint items become entries and other objects are ignored, so
		/// no menu opens if no aircraft was tapped. For example, two aircraft tapped in a
		/// Controller recording give four entries: a filter entry and an info entry for each.
		/// </summary>
		protected override void ProcessTappedItems(TouchActionEventArgs e, IEnumerable<object> tappedItems)
		{
			if (tappedItems.Count() > 0)
			{
				List<object> contextMenuItems = new List<object>();
				foreach (var item in tappedItems)
				{
					var aircraft = item as ATCAircraftWaypoint;
					if (aircraft != null)
					{
						contextMenuItems.Add(new FilterItem() { AircraftID = aircraft.ID, Name = aircraft.Name, Aircraft = aircraft });
						if (LiveReplaySystem.Manifest.RecordingType != LiveReplaySystem.RecordingType.Pilot)
						{
							contextMenuItems.Add(new FilterItem() { ShowInfo = true, AircraftID = aircraft.ID, Name = aircraft.Name, Aircraft = aircraft });
						}
					}
				}
				if (contextMenuItems.Count != 0)
				{
					contextMenu.ItemsSource = contextMenuItems;
					// Opening is queued on the dispatcher rather than done inline in the touch
					// handler.
					Dispatcher.BeginInvoke(new Action(() => { contextMenu.Open(e.Position); }));
				}
			}
		}
		void ContextMenu_ItemClicked(object sender, EventArgs e)
		{
			// The sender is the clicked entry itself, not the menu.
			var item = sender as FilterItem;
			if (item != null)
			{
                if (!item.ShowInfo)
                {
                    ReplayPage.FilterAirplane(item.AircraftID);
                }
                else
                {
                    // The popup is built once and reused; if EnableMapItemInfo is false it stays
                    // null and info entries do nothing.
                    if (infoControl == null && EnableMapItemInfo)
                    {
                        infoControl = new UI.MapItemInfoControl();
                        infoControl.Opacity = 1.0f;
                    }
                    // The popup is not shown while SelectedItem is an aircraft waypoint; otherwise
                    // it appears at the last tap position within transformedBounds.
                    if (infoControl != null && !(SelectedItem is ATCAircraftWaypoint))
                    {
                        infoControl.ParentMapControl = this;
                        infoControl.SelectedObject = item.Aircraft;
                        infoControl.Show(tapPosition, ref transformedBounds);
                    }
                }
			}
		}
		/// <summary>
		/// Scratch rectangle reused by DrawTrafficAircraft on every call.
		/// </summary>
		Rectangle airplaneRect;
		public void LocateAirplane(Guid id)
		{
			// The timer restarts and the ID is stored even when ATCManager cannot find the
			// aircraft; the map recenters only when the aircraft is found.
			locatePlaneWatch.Restart();
			locatedPlaneID = id;
			var networkedAircraft = InfiniteRunwayCore.Instance.ATCManager.GetAircraftByEntityID(id);
			if (networkedAircraft != null)
			{
				CenterLocation = ATCUtils.ToALVATECCoordinates(networkedAircraft.Location);
				RefreshRange();
			}
		}
		Guid locatedPlaneID = Guid.Empty;
		/// <summary>
		/// This starts running at construction, but locatedPlaneID begins as Guid.Empty, and
		/// DrawTrafficAircraft returns early for that ID, so no ring flashes until LocateAirplane
		/// is called.
		/// </summary>
		Stopwatch locatePlaneWatch = Stopwatch.StartNew();
		/// <summary>
		/// Shared label buffer that DrawTrafficAircraftText clears for each aircraft; Render builds
		/// its own local one.
		/// </summary>
		StringBuilder sb = new StringBuilder();
		public LiveReplayPage ReplayPage { get; set; }
		public override void Update(float dt)
		{
            base.Update(dt);
		}
		public override void Render(RenderingContext context)
		{
			base.Render(context);
			StringBuilder sb = new StringBuilder();
			if (LiveReplaySystem.IsReady)
			{
				// Manifest times are Windows file times read as UTC, hence the Z after the time.
				var duration = DateTime.FromFileTimeUtc(LiveReplaySystem.Manifest.EndTime) - DateTime.FromFileTimeUtc(LiveReplaySystem.Manifest.StartTime);
				var recordedOn = DateTime.FromFileTimeUtc(LiveReplaySystem.Manifest.EndTime);
				sb.AppendFormat("Recorded On: {0} at {1}Z\n", recordedOn.ToLongDateString(), recordedOn.ToLongTimeString());
				sb.AppendFormat("{1}: {0}\n", LiveReplaySystem.Manifest.UserName, LiveReplaySystem.Manifest.RecordingType == LiveReplaySystem.RecordingType.Controller ? "Controller" : "Pilot");
				sb.AppendFormat("Comments: {0}\n", LiveReplaySystem.Manifest.Comments);
				sb.AppendFormat("Airplanes: {0}\n", LiveReplaySystem.AircraftStories.Count);
				sb.AppendFormat("Total Messages: {0}\n", LiveReplaySystem.ATCMessages.Count);
				// Only the Hours and Minutes components are shown, so 1h 5m 40s displays as 01:05.
				sb.AppendFormat("Recording Time: {0:00}:{1:00}\n", duration.Hours, duration.Minutes);
				// The black copy is offset one pixel right and down, and the light gray copy drawn
				// over it gives a drop shadow.
				context.DrawString(sb.ToString(), transformedBounds.X + 1, transformedBounds.Y + 1, trafficFont, Microsoft.Xna.Framework.Color.Black);
				context.DrawString(sb.ToString(), transformedBounds.X, transformedBounds.Y, trafficFont, Microsoft.Xna.Framework.Color.LightGray);
			}
		}
		protected override void DrawTrafficAircraftText(RenderingContext context, NetworkedAircraft airplane)
		{
			// Color precedence: white by default, then violet or gray from the filter, then orange
			// for stale ground aircraft below.
			Color labelColor = Color.White;
			if (FilteredUsers.Any())
			{
				if (FilteredUsers.Contains(airplane.ID))
				{
					labelColor = Color.Violet;
				}
				else
				{
					labelColor = Color.Gray;
				}
			}


			// Distance is measured from the current aircraft, else from the situation's start
			// location, else from a default Coordinate.
			Coordinate ourLocation = default(Coordinate);

			if (InfiniteRunwayCore.Instance.CurrentAircraft != null
				&& InfiniteRunwayCore.Instance.CurrentAircraft.State != null)
			{
				ourLocation = InfiniteRunwayCore.Instance.CurrentAircraft.State.Location;
			}
			else if (InfiniteRunwayCore.Instance.CurrentSituation != null)
			{
				ourLocation = InfiniteRunwayCore.Instance.CurrentSituation.StartLocation.Location;
			}

			float distance = FlightSimUtils.ConvertMetersToNauticalMiles
				((float)Coordinate.Distance((float)ourLocation.Latitude, (float)ourLocation.Longitude,
				(float)airplane.Location.Latitude, (float)airplane.Location.Longitude));

			var name = UIUtils.TrimString(airplane.Name, 20);

			var knots = Math.Round(FlightSimUtils.ConvertMetersPerSecToKnots(airplane.CurrentVelocity.Length()));
			sb.Clear();
			// Second line example: an altitude of 3480 shows as 35, and 60 m/s shows as about
			// 117kt.
			sb.AppendFormat("{0}\n{1} {2}kt {3}NM", name, Math.Round(airplane.CurrentPosition.Altitude / 100d), Math.Round(knots), Math.Round(distance));

			if (airplane.FlightState == NetworkedAircraftFlightState.Ground)
			{
				if (RenleLixCloudService.UserDetails.IsController
					|| RenleLixCloudService.UserDetails.IsAdmin)
				{
					// Only controller or admin users see how many seconds have passed since a
					// ground aircraft last updated, and only once that exceeds 4.
					if (airplane.LastUpdate > 4.0)
					{
						sb.Append(" (");
						sb.AppendDecimal((int)airplane.LastUpdate, 0);
						sb.Append("s)");
						labelColor = Color.Orange;
					}
				}
			}

			// The anchor is snapped to whole pixels before the leader line and text are placed
			// from it.
			var location = ToMap(ATCUtils.ToALVATECCoordinates(airplane.CurrentPosition.Location));
			location.X = (float)Math.Round(location.X);
			location.Y = (float)Math.Round(location.Y);
			var measure = context.MeasureString(trafficFont, sb);
			// The leader line runs from half an icon up and right of the aircraft to a point one
			// text height further out; the text box sits above that end.
			Vector2 end = new Vector2(location.X + measure.Y, location.Y - measure.Y);
			Vector2 start = new Vector2(location.X + abt / 2f, location.Y - abt / 2f);
			Vector2 c = new Vector2(end.X, end.Y - measure.Y);
			context.DrawLine(ref start, ref end, labelColor, 1.0f);
			context.DrawString(sb, c.X, c.Y, trafficFont, Microsoft.Xna.Framework.Color.Black);
			// The colored pass is drawn one pixel up and left of the black pass, which forms its
			// shadow.
			c.X -= 1;
			c.Y -= 1;
			context.DrawString(sb, c.X, c.Y, trafficFont, labelColor);
		}
		/// <summary>
		/// Aircraft with an empty ID are never drawn. Later color rules override earlier ones:
		/// filter color, then orange blinking while this aircraft's speech plays, then orange for a
		/// TCAS Warning and red for a TCAS Alert.
		/// </summary>
		protected override void DrawTrafficAircraft(RenderingContext context, NetworkedAircraft airplane)
		{
			if (airplane.ID == Guid.Empty)
			{
				return;
			}
			Color planeColor = Color.LightSkyBlue;
			if (FilteredUsers.Any())
			{
				if (FilteredUsers.Contains(airplane.ID))
				{
					LiveReplaySystem.AircraftStory story;
					if (LiveReplaySystem.AircraftStories.TryGetValue(airplane.ID, out story))
					{
						// The first recorded point is drawn as a zero-length segment to itself,
						// and each later segment joins two consecutive recorded points.
						var prev = Vector2.Zero;
						for (int i = 0; i < story.Longitudes.Count; i++)
						{
							Vector2 p;
							ToMap(story.Latitudes[i], story.Longitudes[i], out p);
							if (i == 0)
							{
								prev = p;
							}
							context.DrawLine(ref prev, ref p, Color.DarkGray, 1.0f);
							prev = p;
						}
					}
					planeColor = Color.Violet;
				}
				else
				{
					planeColor = Color.Gray;
				}
			}
			var location = ToMap(ATCUtils.ToALVATECCoordinates(airplane.CurrentPosition.Location));
			int scaledSize = UIUtils.ScaleForCurrentDPI(16);
			airplaneRect.X = -scaledSize / 2;
			airplaneRect.Y = -scaledSize / 2;
			airplaneRect.Width = scaledSize;
			airplaneRect.Height = scaledSize;
			if (speechService.CurrentPlayingUserID == airplane.ID)
			{
				if (airplane.ID != Guid.Empty)
				{
					// Integer division by 250 toggles the blink every 250 ms of system tick time.
					if ((Environment.TickCount / 250 % 2 == 0))
					{
						planeColor = Color.Orange;
					}
				}
			}
			if (airplane.TrafficState == TCASState.Alert)
			{
				planeColor = Color.Red;
			}
			else if (airplane.TrafficState == TCASState.Warning)
			{
				planeColor = Color.Orange;
			}
			string glyph = airplaneGlyph;
			if (airplane.AircraftDataModel != null)
			{
				// With a data model, the glyph is looked up by aircraft class; without one, the
				// default airplane glyph is used.
				glyph = iconByClass[airplane.AircraftDataModel.Class];
			}

			if (airplane.ID == locatedPlaneID)
			{
				if (locatePlaneWatch.IsRunning)
				{
					// Elapsed.Milliseconds is the 0–999 component, so the ring shows on
					// alternating 250 ms slices.
					if ((locatePlaneWatch.Elapsed.Milliseconds / 250) % 2 == 0)
					{
						context.DrawCircle(location.X, location.Y, UIUtils.ScaleForCurrentDPI(50), Color.Violet, 2.0f, 0.0f, 360.0f);
					}
				}
				// The stop check comes after drawing, so the ring can still appear on the frame
				// that crosses 3000 ms.
				if (locatePlaneWatch.ElapsedMilliseconds > 3000)
				{
					locatePlaneWatch.Stop();
				}
			}
			// The transforms move to the aircraft, rotate by yaw, then shift back half an icon so
			// the glyph rotates about its center; the three Pops must match these three pushes.
			context.PushTranslation(location.X, location.Y);
			context.PushRotation(airplane.CurrentPosition.Yaw + MathHelper.TwoPi);
			context.PushTranslation(-abt / 2, -abt / 2);
			airplaneRect = new Rectangle(0, 0, (int)abt, (int)abt);
			context.DrawString(glyph, ref airplaneRect, imageGlyphFont, planeColor);
			context.Pop();
			context.Pop();
			context.Pop();
		}
		}
}
