/*
 * Shows details for the item selected on a map control in one of three modes chosen by InfoType:
 * text information, the raw weather report, or the airspaces under the last click. Setting
 * MapControl subscribes to its selection event. That event goes through the SelectedObject setter,
 * which resets the weather request state and starts a fire-and-forget user details lookup. For
 * airports the info text is built once per selection. Render runs per frame and polls weather
 * reports, starting one download per selection. It also rebuilds the airspace list only when the
 * click location changes. The user details and their request-in-flight flag are static, so all
 * instances share them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Cloud;
using Alvatec.InfiniteRunway.ATC;
using Microsoft.Xna.Framework;
using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway
{
    public class MiniMapInfoControl : Grid
    {
        public MapInfoType InfoType { get; set; }

        bool weatherRequestPending = false;
        /// <summary>
        /// Static, so at most one user details request is in flight across every instance of this
        /// control.
        /// </summary>
        static bool userDetailsRequestPending = false;
        WeatherReport currentWeatherReport;

        Color metarColor;

        MapControl mapControl;
        public MapControl MapControl
        {
            get { return mapControl; }
            set
            {
                mapControl = value;
                if (value != null)
                {
                    // Removing before adding keeps the handler from being attached twice when the
                    // same control is assigned again.
                    MapControl.SelectedItemChanged -= MapControl_SelectedItemChanged;
                    MapControl.SelectedItemChanged += MapControl_SelectedItemChanged;
                }
            }
        }

        void MapControl_SelectedItemChanged(object sender, EventArgs e)
        {
            // Goes through the SelectedObject setter, which clears weather state and starts the
            // user details lookup.
            SelectedObject = MapControl.SelectedItem;
            if (SelectedObject is AirportDefinition)
            {
                var airport = SelectedObject as AirportDefinition;
                // Rebuilt only for airports; for other selections the old string is kept but
                // Render reads it only when an airport is selected.
                currentString = string.Format("{0}\n{1}\n{2}ft\nClass {3}", airport.ICAO, airport.CapitalizedName, airport.Elevation, airport.AirportClass);

                // Airspace rule lines are added only in live mode, outside controller mode, with
                // the world connected.
                if (CloudService.LiveMode && !CloudService.ControllerMode 
                    && InfiniteRunwayCore.Instance.ATCManager.World.ConnectionState == ConnectionState.Connected)
                {
                    var rule = RenleLixCloudService.CurrentSession.GetAirspaceRule(airport.AirportClass);
                    if (rule != null)
                    {
                        // MinStanding is a fraction: 0.75 prints as "Standing Required: 75%".
                        currentString += string.Format("\nStanding Required: {0}%", Math.Round(rule.MinStanding * 100));
                    }
                    // The aircraft is flagged when its class number exceeds the rule's maximum
                    // class.
                    if (rule != null && UserAircraft.Instance.AircraftDataModel.Class > rule.MaxAirplaneClass)
                    {
                        currentString += string.Format("\nCurrent Airplane Restricted", Math.Round(rule.MinStanding * 100));
                    }
                }

                if (CloudService.LiveMode && InfiniteRunwayCore.Instance.ATCManager.World.ConnectionState == ConnectionState.Connected)
                {
                    var freqString = string.Empty;
                    if (airport.Frequencies.Any())
                    {
                        foreach (Frequency freq in airport.Frequencies)
                        {
                            // Only the listed controlled and advisory frequency types are
                            // considered.
                            if (freq.FrequencyType == FrequencyType.Approach
                                || freq.FrequencyType == FrequencyType.Ground
                                || freq.FrequencyType == FrequencyType.Departure
                                || freq.FrequencyType == FrequencyType.Tower
                                || freq.FrequencyType == FrequencyType.Delivery
                                || freq.FrequencyType == FrequencyType.UnicomCTAFAwos
                                || freq.FrequencyType == FrequencyType.Atis)
                            {
                                var fi = InfiniteRunwayCore.Instance.ATCManager.World.GetFrequencyInfo(freq.FrequencyID);
                                // A frequency is listed only when the world returns info for it,
                                // with that info's user name.
                                if (fi != null)
                                {
                                    var userInfoString = string.Empty;
                                    var controller = fi.Rating;
                                    freqString += string.Format("{0} - {1}: {2}{3}\n",
                                        freq.FrequencyType.ToEntityType(),
                                        freq.ToShortString(),
                                        fi.Username,
                                        userInfoString
                                        );
                                }
                            }
                        }
                    }

                    // The heading is added only when at least one frequency line was produced.
                    if (freqString.Length > 0)
                    {
                        currentString += "\nFrequencies:\n";
                        currentString += freqString;
                    }
                }
            }
        }

        List<ATCAirspace> currentAirspaces = new List<ATCAirspace>();

        string currentString = string.Empty;

        public MiniMapInfoControl()
        {
            this.Font = UIUtils.GetFontForCurrentResolution("Consolas", 7);
            // Weather updates are subscribed only if the ATC manager and its world exist when the
            // control is created.
            if (InfiniteRunwayCore.Instance.ATCManager != null && InfiniteRunwayCore.Instance.ATCManager.World != null)
                InfiniteRunwayCore.Instance.ATCManager.World.WeatherUpdateReceived += World_WeatherUpdateReceived;
        }

        public override void Dispose()
        {
            if (InfiniteRunwayCore.Instance.ATCManager != null && InfiniteRunwayCore.Instance.ATCManager.World != null)
                InfiniteRunwayCore.Instance.ATCManager.World.WeatherUpdateReceived -= World_WeatherUpdateReceived;
            if (MapControl != null)
                MapControl.SelectedItemChanged -= MapControl_SelectedItemChanged;
            base.Dispose();
        }

        public override void Render(RenderingContext context)
        {
            var b = TransformedBounds;
            var padding = 3;
            // Shrinks the text area by the resolution-scaled 3 px padding on every side.
            b.Inflate(-UIUtils.ScaleForCurrentResolution(padding), -UIUtils.ScaleForCurrentResolution(padding));

            var elipsed = true;

            if (SelectedObject != null)
            {
                if (InfoType == MapInfoType.Info)
                {
                    if (SelectedObject is AirportDefinition)
                    {
                        context.DrawString(Font, ref b, Color.White, VerticalAlignment.Top, HorizontalAlignment.Left, true,
                            currentString, elipsed, TextFormatFlags.Default);
                    }
                    else if (SelectedObject is VOR)
                    {
                        var nav = SelectedObject as VOR;
                        // The stored frequency is divided by 100 and printed with three decimals.
                        context.DrawString(Font, ref b, Color.White, VerticalAlignment.Top, HorizontalAlignment.Left, true,
                            string.Format("VOR {0}\n{1}\n{2:#0.000}Mhz", nav.Identifier, nav.Name, nav.Frequency / 100), elipsed, TextFormatFlags.Default);
                    }
                    else if (SelectedObject is NDB)
                    {
                        var nav = SelectedObject as NDB;
                        context.DrawString(Font, ref b, Color.White, VerticalAlignment.Top, HorizontalAlignment.Left, true,
                            string.Format("NBD {0}\n{1}\n{2:#0.000}Mhz", nav.Identifier, nav.Name, nav.Frequency / 100), elipsed, TextFormatFlags.Default);
                    }
                    else if (SelectedObject is Fix)
                    {
                        var fix = SelectedObject as Fix;
                        context.DrawString(Font, ref b, Color.White, VerticalAlignment.Top, HorizontalAlignment.Left, true,
                            string.Format("Fix {0}", fix.ToString()), elipsed, TextFormatFlags.Default);
                    }
                    else if (SelectedObject is MapControl.ATCAircraftWaypoint)
                    {
                        var plane = SelectedObject as MapControl.ATCAircraftWaypoint;
                        var statsString = string.Empty;
                        statsString = string.Format("{0} - {1}\n{2}\n{3}",
                            plane.Name, plane.UserName, plane.AircraftName, plane.SituationString);

                        if (userDetails != null)
                        {
                            // FlightTime is in minutes: 135 becomes "2hr15mn".
                            var flightTime = TimeSpan.FromMinutes(userDetails.FlightTime);
                            statsString += string.Format("\nUser Stats:\n - XP: {0:n0}\n - Standing: {1}%\n - Flight Time: {2}hr{3}mn\n - Landings: {4}\n - Violations: {5}\n - Online Flights: {6}\n",
                                userDetails.Skills, Math.Round(userDetails.Standing * 100), (int)flightTime.TotalHours, flightTime.Minutes,
                                userDetails.LandingCount, userDetails.Violations, userDetails.OnlineFlights);

                            // Tuned frequencies are listed unless this client's role is
                            // OnlineFlight and only when a flight strip with tuned frequencies was
                            // found.
                            if (InfiniteRunwayCore.Instance.ATCManager.Role != ATCEntityType.OnlineFlight 
                                && userFlightStrip != null && userFlightStrip.TunedFrequencies != null)
                            {
                                statsString += "Tuned Frequencies:\n";
                                foreach (var freqInfo in userFlightStrip.TunedFrequencies)
                                {
                                    Frequency freq = null;
                                    if (InfiniteRunwayCore.Instance.AviationDataManager.FrequenciesByID.TryGetValue(freqInfo.FrequencyID, out freq))
                                    {
                                        // Known frequencies use their friendly name;
                                        // IntegerFrequency 12190 prints as 121.90.
                                        statsString += string.Format("{0} {1:#0.00}\n", freq.FriendlyName, freqInfo.IntegerFrequency / 100f);
                                    }
                                    else
                                    {
                                        // Unknown frequency IDs fall back to the facility code and
                                        // type carried on the strip entry.
                                        statsString += string.Format("{0} {1} {2:#0.00}\n", freqInfo.FacilityCode, freqInfo.Type, freqInfo.IntegerFrequency / 100f);
                                    }
                                }
                            }
                        }

                        context.DrawString(Font, ref b, Color.White, VerticalAlignment.Top, HorizontalAlignment.Left, true, statsString, elipsed, TextFormatFlags.Default);
                    }
                }
                else if (InfoType == MapInfoType.Weather)
                {
                    if (SelectedObject is AirportDefinition && InfiniteRunwayCore.Instance.ATCManager != null
                        && InfiniteRunwayCore.Instance.ATCManager.World.ConnectionState == ConnectionState.Connected)
                    {
                        var airport = SelectedObject as AirportDefinition;

                        // Polled every frame, so a report that arrives after the download request
                        // is picked up on the next render.
                        currentWeatherReport = InfiniteRunwayCore.Instance.ATCManager.GetWeatherReport(airport.ICAO);
                        if (currentWeatherReport != null)
                        {
                            if (currentWeatherReport.Available)
                            {
                                // Visibility is converted to miles and banded: under 1 red, under
                                // 3 light red, under 5 blue, otherwise green; 4000 m is about 2.5
                                // mi and lands in the second band.
                                var visibility = FlightSimUtils.ConvertMetersToMiles(currentWeatherReport.Visibility);
                                if (visibility < 1)
                                    metarColor = new Color(255, 58, 58);
                                else if (visibility < 3)
                                    metarColor = new Color(255, 184, 158);
                                else if (visibility < 5)
                                    metarColor = new Color(103, 203, 252);
                                else
                                    metarColor = Color.LightGreen;

                                context.DrawString(Font, ref b, metarColor, VerticalAlignment.Middle, HorizontalAlignment.Left, true, currentWeatherReport.RawData, elipsed, TextFormatFlags.Default);
                            }
                            else
                            {
                                context.DrawString(Font, ref b, Color.White, VerticalAlignment.Middle, HorizontalAlignment.Left, true, "N/A", elipsed, TextFormatFlags.Default);
                            }
                        }
                        else if (!weatherRequestPending)
                        {
                            context.DrawString(Font, ref b, Color.White, VerticalAlignment.Middle, HorizontalAlignment.Left, true, "Downloading...", elipsed, TextFormatFlags.Default);
                            weatherRequestPending = true;
                            // One request per selection: the pending flag set just above stops a
                            // new download on every frame.
                            InfiniteRunwayCore.Instance.ATCManager.DownloadWeatherUpdates(new[] { airport.ICAO });

                        }
                    }
                }
                else if (InfoType == MapInfoType.Airspace && CloudService.LiveMode 
                    && InfiniteRunwayGame.Instance.CloudService.ConnectionStatus == ConnectionStatus.Online)
                {
                    // The airspace list is rebuilt only when the click location changes, not on
                    // every frame.
                    if (currentClickLocation.Latitude != MapControl.ClickLocation.Latitude
                        && currentClickLocation.Longitude != MapControl.ClickLocation.Longitude)
                    {
                        currentClickLocation = MapControl.ClickLocation;
                        currentAirspaces.Clear();
                        foreach (var airspace in InfiniteRunwayCore.Instance.ATCManager.Airspaces)
                        {
                            //Has to be above the airspace, otherwise it might display airspaces above it
                            if (airspace.Contains(currentClickLocation, airspace.Floor + 1))
                            {
                                currentAirspaces.Add(airspace);
                            }
                        }

                        // Highest floor first, so the top of the drawn list is the highest
                        // airspace.
                        currentAirspaces = currentAirspaces.OrderByDescending(x => x.Floor).ToList();
                    }

                    
                    var yheigth = UIUtils.ScaleForCurrentResolution(2);

                    var labelPosition = new Vector2(b.X, b.Y);

                    foreach (var airspace in currentAirspaces)
                    {
                        var floor = (int)FlightSimUtils.ConvertMetersToFeet(airspace.Floor);
                        var color = Color.LightBlue;
                        // Airspaces whose class is not available to the user are drawn in orange
                        // instead of light blue.
                        if (!InfiniteRunwayGame.Instance.CloudService.IsAirportAvailable(airspace.Class))
                        {
                            color = Color.Orange;
                        }

                        var floorString = string.Format("{0}ft", floor);
                        // A floor below the airport's elevation is shown as "SFC", e.g. a 0 m
                        // floor at an airport at 500 ft gives "SFC -> 3000ft: " followed by the
                        // ICAO code.
                        if (floor < airspace.Airport.Elevation)
                            floorString = "SFC";
                        var airspaceString = string.Format("{1} -> {2}ft: {0}",
                            airspace.Airport.ICAO, floorString,
                            (int)FlightSimUtils.ConvertMetersToFeet(airspace.Ceiling));

                        if (CloudService.LiveMode && InfiniteRunwayCore.Instance.ATCManager.World.ConnectionState == ConnectionState.Connected)
                        {
                            var rule = RenleLixCloudService.CurrentSession.GetAirspaceRule(airspace.Class);
                            // Appends the standing requirement, e.g. MinStanding 0.6 gives " (>
                            // 60%)".
                            if (rule != null)
                                airspaceString += string.Format(" (> {0}%)", Math.Round(rule.MinStanding * 100));
                        }

                        var size = context.MeasureString(Font, airspaceString);
                        // X is reset from the right edge for every label, so each line is
                        // right-aligned on its own width.
                        labelPosition.X = b.Right - size.X;
                        labelPosition.X = labelPosition.X + 1;
                        labelPosition.Y = labelPosition.Y + 1;
                        // A black copy offset by one pixel down and right is drawn first as a
                        // shadow; the coloured text then goes at the original position.
                        context.DrawString(Font, ref labelPosition, Color.Black, airspaceString);
                        labelPosition.X = labelPosition.X - 1;
                        labelPosition.Y = labelPosition.Y - 1;
                        context.DrawString(Font, ref labelPosition, color, airspaceString);

                        // The next label starts below this one plus a resolution-scaled 2 px gap.
                        labelPosition.Y = labelPosition.Y + size.Y + yheigth;
                    }
                }
            }

            // Called after the mode-specific text in every case, including when nothing is
            // selected.
            base.Render(context);
        }

        void World_WeatherUpdateReceived(object sender, WeatherUpdateReceivedEventArgs e)
        {
            // Clearing the flag lets Render request again if the polled report is still missing.
            weatherRequestPending = false;
        }

        public object SelectedObject
        {
            get
            {
                return selectedObject;
            }
            // Every assignment, including the same object again, resets the weather state and
            // restarts the user details lookup.
            set {
                selectedObject = value;
                currentWeatherReport = null;
                weatherRequestPending = false;
                // The returned task is not awaited; the lookup completes in the background and
                // fills the static fields.
                RequestUserDetails();
            }
        }

        Coordinate currentClickLocation;
        /// <summary>
        /// Static, shared with every other instance; cleared at the start of each lookup.
        /// </summary>
        static UserDetails userDetails;
        ATCFlightStrip userFlightStrip;

        /// <summary>
        /// Clears the shared details and the flight strip, then for an aircraft waypoint fetches
        /// its flight strip synchronously and its user details from the cloud service. If another
        /// lookup is already in flight, none is sent for this selection, so userDetails stays null
        /// until the selection changes again.
        /// </summary>
        private async Task<bool> RequestUserDetails()
        {
            userDetails = null;
            userFlightStrip = null;
            if (SelectedObject is MapControl.ATCAircraftWaypoint)
            {
                var plane = SelectedObject as MapControl.ATCAircraftWaypoint;
                userFlightStrip = ATCFlightStripsManager.GetFlightStrip(plane.ID);

                if (!userDetailsRequestPending)
                {
                    userDetailsRequestPending = true;
                    Log.Debug("Requesting User Details: {0}", plane.ID);
                    var details = await InfiniteRunwayGame.Instance.CloudService.GetUserDetails(plane.ID, false);
                    // A reply for a plane that is no longer selected is dropped, so late results
                    // never show against a newer selection.
                    if (SelectedObject == plane)
                        userDetails = details;
                    userDetailsRequestPending = false;
                }
            }

            return true;
        }

        private object selectedObject;
    }
}
