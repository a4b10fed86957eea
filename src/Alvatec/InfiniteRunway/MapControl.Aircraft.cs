/*
 * Draws aircraft onto the map canvas each frame: networked traffic, flights from the live-status
 * list, and the player's own aircraft. The main RenderAircraft filters and caps traffic in
 * camera-sorted order, then picks a glyph for each aircraft. GetAircraftColor chooses its colors,
 * and the icon overload draws the glyph with a black outline. One of three label methods is then
 * chosen by mode: ATC when Entity is set, replay when FilteredUsers is set, plain otherwise. The
 * label methods share the stringBuilder field, so each clears it before building text. Lines and
 * trails go through a LineGeometryContext, and icons and text go through the RenderingContext.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Alvatec.Framework;
using RenleLix.Cloud.Multiplayer.Shared;
using Alvatec.InfiniteRunway.Core;
using Alvatec.InfiniteRunway.Cloud;
using Alvatec.InfiniteRunway.ATC;

namespace Alvatec.InfiniteRunway
{
    public sealed partial class MapControl : Canvas
    {
        /// <summary>
        /// Handles one frame of traffic. The first branch needs the Playing state, ShowTraffic, and
        /// an online ATC world that has an entity. Failing that, in live mode below
        /// START_LOCATIONS_VISIBLE_ALTITUDE, nearby live-status flights are drawn in gray instead.
        /// The player's aircraft is drawn after either branch whenever the sim has one.
        /// </summary>
        private void RenderAircraft(
            RenderingContext context,
            LineGeometryContext lineGeometryContext)
        {
            // Each link is null-checked in order because the loop below reads Airplanes,
            // CameraSortedAirplaneIndices and World.Entity without further checks.
            if (InfiniteRunwayCore.Instance.GameState ==
                    GameState.Playing &&
                ShowTraffic &&
                InfiniteRunwayCore.Instance.ATCManager != null &&
                InfiniteRunwayCore.Instance.ATCManager.Airplanes != null &&
                InfiniteRunwayCore.Instance.ATCManager.CameraSortedAirplaneIndices != null &&
                InfiniteRunwayCore.Instance.ATCManager.World != null &&
                InfiniteRunwayCore.Instance.ATCManager.World.ConnectionState == ConnectionState.Online &&
                InfiniteRunwayCore.Instance.ATCManager.World.Entity != null)
            {

                // MaxTrafficAirplanes is a member, not a local, so setting it to 250 here also
                // holds for later frames.
                if (InfiniteRunwayCore.Instance.ATCManager.World.Entity.Type != ATCEntityType.Aircraft)
                    MaxTrafficAirplanes = 250;

                // renderedAircraftCount counts aircraft that pass the filters and limits the whole
                // loop. totalText limits only the plain labels in the non-ATC, non-replay path to
                // maxText per frame.
                int renderedAircraftCount = 0;
                const int maxText = 20;
                int totalText = 0;

                // Aircraft are visited in camera-sorted index order, so when the cap ends the loop
                // early, the ones drawn are those earliest in that order.
                foreach (int airplaneIndex in
                    InfiniteRunwayCore.Instance.ATCManager.CameraSortedAirplaneIndices)
                {
                    NetworkedAircraft networkedAircraft =
                        InfiniteRunwayCore.Instance.ATCManager.Airplanes[airplaneIndex];

                    // Computed before the filters because being tuned exempts an aircraft from the
                    // altitude filter below.
                    var isTunedToFrequency = IsTunedToFrequency(networkedAircraft);

                    // Aircraft with incomplete data are skipped before the cap counter, so they
                    // never use up a slot.
                    if (!networkedAircraft.IsDataComplete)
                        continue;

                    // Example: with minFilterAltitude 0 and maxFilterAltitude 10000, an aircraft
                    // at 12000 is skipped unless it is tuned to this entity's frequency.
                    if ((networkedAircraft.CurrentPosition.Altitude > maxFilterAltitude ||
                         networkedAircraft.CurrentPosition.Altitude < minFilterAltitude) &&
                        !isTunedToFrequency)
                        continue;

                    // While a live replay manifest is loaded, the aircraft whose ID equals
                    // LiveReplaySystem.UserID is left out of the traffic drawing.
                    if (LiveReplaySystem.Manifest != null &&
                        LiveReplaySystem.UserID == networkedAircraft.ID)
                        continue;

                    // The test uses the counter's value before the increment. With a cap of 250,
                    // the loop breaks on the first aircraft that arrives while the counter already
                    // reads 251.
                    if (renderedAircraftCount++ > MaxTrafficAirplanes)
                        break;

                    // Fallback glyph, used when the aircraft has no data model; otherwise it is
                    // replaced by the glyph for the model's class.
                    string glyph =
                        Theme.Glyphs.Aircraft.FromClass(AircraftClass.SingleEnginePiston);
                    // An aircraft with an empty ID still counts toward the cap above but gets
                    // nothing drawn.
                    if (networkedAircraft.ID != Guid.Empty)
                    {
                        if (networkedAircraft.AircraftDataModel != null)
                        {
                            glyph =
                                Theme.Glyphs.Aircraft.FromClass(
                                    networkedAircraft.AircraftDataModel.Class);
                        }

                        // Altitude is set to zero, so the location is projected as a point on the
                        // surface.
                        var location =
                                new Coordinate(
                                    networkedAircraft.CurrentPosition.Location.Longitude,
                                    networkedAircraft.CurrentPosition.Location.Latitude, 0);

                        // The opacity returned here is applied only to the plain label further
                        // down. The icon overload computes its own opacity from the same location.
                        var position =
                            this.mapTilesManager.ToMap(
                                location,
                                out float opacity);

                        // The size of the class glyph, passed to the ATC and replay label methods
                        // to place their leader lines.
                        var glyphSize =
                            context.MeasureString(this.imageGlyphFont, glyph);

                        // In the ATC view every aircraft gets a projection line and, depending on
                        // settings, breadcrumbs; the selected one also gets the route in
                        // ATCAircraftFPL. Outside it, only the selected aircraft gets the
                        // altitude-coloured trail.
                        if (Entity != null)
                        {
                            RenderAircraftProjection(context, networkedAircraft);
                            // HideTrails turns breadcrumbs off for everyone. With
                            // ShowTunedTrailsOnly on, only tuned aircraft keep them.
                            if (!Settings.HideTrails &&
                                (!Settings.ShowTunedTrailsOnly | isTunedToFrequency))
                            {
                                RenderAircraftBreadcrumbs(context,
                                                          location,
                                                          networkedAircraft.LastPositions);
                            }
                            // The object cast makes this a reference comparison, so it matches
                            // only when SelectedItem is this exact instance.
                            if ((object)networkedAircraft == SelectedItem)
                            {
                                // RenderATCAircraftFPL takes no aircraft argument; it draws
                                // whatever points ATCAircraftFPL holds at this moment.
                                RenderATCAircraftFPL(lineGeometryContext);
                            }
                        }
                        else
                        {
                            if ((object)networkedAircraft == SelectedItem)
                            {
                                RenderAircraftTrail(
                                    lineGeometryContext,
                                    location,
                                    networkedAircraft.LastPositions);
                            }
                        }

                        // Drawn before the icon, so the circle and its connectors lie underneath
                        // the glyph.
                        if (ExtendedFlightStripOpen(networkedAircraft))
                        {
                            RenderExtendedFlightStripCircle(context, networkedAircraft);
                        }

                        GetAircraftColor(
                            networkedAircraft,
                            isTunedToFrequency,
                            out var aircraftColor,
                            out var textColor);

                        // Adding 2π leaves the drawn rotation unchanged. For a yaw in [-2π, 0) it
                        // makes the angle non-negative.
                        RenderAircraft(
                            context,
                            location,
                            glyph,
                            networkedAircraft.CurrentPosition.Yaw + ((float)Math.PI * 2),
                            aircraftColor);

                        // Label selection: the ATC view labels only tuned or selected aircraft.
                        // Replay mode labels every drawn aircraft and adds its track and locator.
                        // The plain view labels the selected aircraft and any not on the ground,
                        // up to maxText.
                        if (Entity != null)
                        {
                            if (isTunedToFrequency || (object)networkedAircraft == SelectedItem)
                            {
                                RenderAircraftTextATC(
                                    context,
                                    networkedAircraft,
                                    position,
                                    glyphSize,
                                    textColor);
                            }
                        }
                        else
                        {
                            if (FilteredUsers != null)
                            {
                                RenderAircraftTextReplay(
                                    context,
                                    networkedAircraft,
                                    position,
                                    glyphSize,
                                    textColor);
                                RenderReplayFlightTrack(lineGeometryContext, networkedAircraft);
                                RenderReplayAircraftLocator(context, networkedAircraft, position);
                            }
                            else
                            {
                                if ((object)networkedAircraft == selectedItem ||
                                    networkedAircraft.FlightState != NetworkedAircraftFlightState.Ground)
                                {
                                    // The counter is read before the increment, so values 0
                                    // through 19 pass. At most 20 plain labels are drawn, and
                                    // later eligible aircraft get none.
                                    if (totalText++ < maxText)
                                    {
                                        // Fades the label with the opacity the map gives this
                                        // position; the Pop after the call removes it again.
                                        context.PushOpacity(opacity);
                                        RenderAircraftText(
                                            context,
                                            networkedAircraft,
                                            position,
                                            textColor);
                                        context.Pop();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (CloudService.LiveMode &&
                     LiveStatusData != null && LiveStatusData.Flights != null &&
                     Camera.Altitude < START_LOCATIONS_VISIBLE_ALTITUDE)
            {
                // Each live-status flight is drawn only if it lies within four times
                // START_LOCATIONS_VISIBLE_ALTITUDE of the camera's ground position. The same
                // constant therefore acts as both the altitude gate and the distance radius.
                foreach (Cloud.FlightEntryLight flight in LiveStatusData.Flights)
                {
                    var aircraft = AircraftManager.GetAircraftDataModelByID(flight.AircraftId);
                    // A flight whose aircraft ID has no data model is shown with a fixed glyph
                    // instead of a class glyph.
                    var glyph = aircraft == null ?
                            "\uE8C8" :
                            Theme.Glyphs.Aircraft.FromClass(
                                aircraft.Class);
                    var location = new Coordinate(flight.Longitude, flight.Latitude, 0);

                    var cameraLocation = Camera.Location;
                    // Ellipsoidal distance between the camera and the flight, computed from radian
                    // coordinates.
                    var distanceFromCamera =
                        Geodesy.Distance(Ellipsoid.Default,
                                         cameraLocation.LatitudeRad, cameraLocation.LongitudeRad,
                                         location.LatitudeRad, location.LongitudeRad);

                    if (distanceFromCamera < START_LOCATIONS_VISIBLE_ALTITUDE * 4)
                    {
                        RenderAircraft(
                            context,
                            location,
                            glyph,
                            flight.Heading,
                            Color.Gray);
                    }
                }
            }

            // The player's aircraft is drawn last, in white, so it sits on top of all traffic. Its
            // heading comes from AircraftHeadingDegrees converted to radians.
            if (SimInterface.Instance.Aircraft != null)
            {
                RenderAircraft(
                    context,
                    SimInterface.Instance.Aircraft.State.Location,
                    Theme.Glyphs.Aircraft.FromClass(
                        SimInterface.Instance.Aircraft.AircraftDataModel.Class),
                    (float)MathHelperD.ToRadians(AircraftHeadingDegrees),
                    Color.White);
            }
        }

        /// <summary>
        /// Returns true when the aircraft's ATC flight strip lists a tuned frequency whose
        /// FrequencyID equals Entity.ID. A null aircraft, a missing strip, or a missing frequency
        /// list gives false. Entity is read only inside the loop, that is, only when the list has
        /// entries.
        /// </summary>
        private bool IsTunedToFrequency(NetworkedAircraft airplane)
        {
            if (airplane != null)
            {
                ATCFlightStrip flightStrip = null;
                if (airplane.FlightProgressStrip != null)
                    flightStrip = airplane.FlightProgressStrip.ATCFlightStrip;

                if (flightStrip != null &&
                    flightStrip.TunedFrequencies != null)
                {
                    foreach (FrequencyInfo freqInfo in flightStrip.TunedFrequencies)
                    {
                        if (freqInfo.FrequencyID == Entity.ID)
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Draws a circle of 25 DPI-scaled pixels around the aircraft. While an extended strip
        /// control is open, it also makes this aircraft the selection and strokes violet connector
        /// lines toward the control. The caller invokes this only when ExtendedFlightStripOpen is
        /// true.
        /// </summary>
        private void RenderExtendedFlightStripCircle(RenderingContext context, NetworkedAircraft aircraft)
        {
            Vector2 center =
                this.mapTilesManager.ToMap(
                    aircraft.CurrentPosition.Location,
                    out float opacity);

            int radius = UIUtils.ScaleForCurrentDPI(25);
            int lineWidth = UIUtils.ScaleForCurrentResolution(2);

            context.BeginPath();
            context.AddCircle((int)center.X, (int)center.Y, radius);

            if (ATCFlightProgressStripExtendedControl.OpenedExtendedStripControl != null)
            {
                // A side effect of rendering: the selectedItem field is set to this aircraft
                // unless SelectedItem already equals it. Because Equals is used, an equal but
                // different instance counts as already selected.
                if (SelectedItem == null || !SelectedItem.Equals(aircraft))
                {
                    selectedItem = aircraft;
                }

                // The control's top-left corner in transformed coordinates, truncated to whole
                // pixels.
                Vector2 toPoint = new Vector2((int)ATCFlightProgressStripExtendedControl.OpenedExtendedStripControl.TransformedBounds.X,
                                              (int)ATCFlightProgressStripExtendedControl.OpenedExtendedStripControl.TransformedBounds.Y);

                // A horizontal line at the aircraft's screen height, running from the control's
                // left X to the circle's right edge.
                context.MoveTo(toPoint.X, center.Y);
                context.LineTo(center.X + radius, center.Y);
                context.MoveTo(toPoint.X - 2, toPoint.Y);
                context.LineTo(ATCFlightProgressStripExtendedControl.OpenedExtendedStripControl.TransformedBounds.X - 2, ATCFlightProgressStripExtendedControl.OpenedExtendedStripControl.TransformedBounds.Bottom);

                // A single stroke draws the circle and both connectors in violet at the
                // resolution-scaled width.
                context.Stroke(Color.Violet, lineWidth);
            }

            // When no control is open, the circle path is closed here without any stroke call.
            context.ClosePath(false);
        }

        /// <summary>
        /// True only when the extended strip control exists, is visible, and shows a strip that
        /// Equals this aircraft's FlightProgressStrip. Every reference is checked before Equals is
        /// called.
        /// </summary>
        private bool ExtendedFlightStripOpen(NetworkedAircraft aircraft)
        {
            return ATCFlightProgressStripExtendedControl.OpenedExtendedStripControl != null &&
                    ATCFlightProgressStripExtendedControl.OpenedExtendedStripControl.Visibility &&
                    ATCFlightProgressStripExtendedControl.OpenedExtendedStripControl.FlightProgressStrip != null &&
                    aircraft.FlightProgressStrip != null &&
                    ATCFlightProgressStripExtendedControl.OpenedExtendedStripControl.FlightProgressStrip.Equals(aircraft.FlightProgressStrip);
        }

        /// <summary>
        /// Sets icon and text colors; the defaults are white text and a light sky blue icon. In the
        /// ATC view, later checks overwrite earlier ones in order: strip state, then blinking, then
        /// tuning. In other views, filter membership comes first, then traffic state, then the
        /// speech flash.
        /// </summary>
        private void GetAircraftColor(
            NetworkedAircraft aircraft,
            bool isTunedToFrequency,
            out Color aircraftColor,
            out Color textColor)
        {
            textColor = Color.White;
            aircraftColor = Color.LightSkyBlue;

            if (Entity != null)
            {
                textColor = Color.LightGray;

                if (aircraft.FlightProgressStrip != null)
                {
                    if (aircraft.FlightProgressStrip.IsClearedToLand)
                        textColor = Color.LightGreen;

                    if (ExtendedFlightStripOpen(aircraft))
                    {
                        // Environment.TickCount / 250 % 2 flips every 250 ms. At TickCount 1000
                        // the quotient is 4, which is even, giving orange; at 1250 it is 5, odd,
                        // giving green.
                        if (Environment.TickCount / 250 % 2 == 0)
                        {
                            textColor = Color.Orange;
                            aircraftColor = Color.Orange;
                        }
                        else
                        {
                            textColor = Color.LightGreen;
                            aircraftColor = Color.LightGreen;
                        }
                    }
                    else
                    {
                        if (aircraft.FlightProgressStrip.PendingMessagesCount != 0 ||
                            aircraft.FlightProgressStrip.IsReminderTriggered)
                        {
                            // A 500 ms blink. In the odd phase nothing is changed, so the aircraft
                            // alternates between the alert color and the colors set above.
                            if (Environment.TickCount / 500 % 2 == 0)
                            {
                                // A triggered reminder takes priority over pending messages: it
                                // blinks green rather than orange.
                                if (aircraft.FlightProgressStrip.IsReminderTriggered)
                                {
                                    textColor = Color.LightGreen;
                                    aircraftColor = Color.LightGreen;
                                }
                                else
                                {
                                    textColor = Color.Orange;
                                    aircraftColor = Color.Orange;
                                }
                            }
                        }
                    }
                }

                // An untuned aircraft always gets a gray icon, overriding any blink. It gets white
                // text only if it is the selected aircraft. A tuned aircraft whose strip has no
                // flight strip control gets a white icon.
                if (!isTunedToFrequency)
                {
                    aircraftColor = Color.Gray;
                    if ((object)aircraft != SelectedItem)
                        return;
                    else
                        textColor = Color.White;
                }
                else if (aircraft.FlightProgressStrip != null && !aircraft.FlightProgressStrip.HasFlightStripControl)
                {
                    aircraftColor = Color.White;
                    return;
                }
            }
            else
            {
                // With a non-empty FilteredUsers set, members are violet and everyone else gray,
                // for both icon and text. A null or empty set leaves the defaults in place.
                if (FilteredUsers != null)
                {
                    if (FilteredUsers.Count > 0)
                    {
                        if (FilteredUsers.Contains(aircraft.ID))
                            textColor = Color.Violet;
                        else
                            textColor = Color.Gray;
                        aircraftColor = textColor;
                    }
                }

                // Traffic state is applied after the filter colors, so an alert (red) or a warning
                // (orange) replaces the icon color.
                if (aircraft.TrafficState == TCASState.Alert)
                    aircraftColor = Color.Red;
                else if (aircraft.TrafficState == TCASState.Warning)
                    aircraftColor = Color.Orange;

                // The aircraft whose user is currently playing speech flashes orange every 250 ms.
                // The empty-ID check keeps aircraft without an ID from matching.
                if (speechService.CurrentPlayingUserID == aircraft.ID && aircraft.ID != Guid.Empty)
                    if (Environment.TickCount / 250 % 2 == 0)
                    {
                        textColor = Color.Orange;
                        aircraftColor = Color.Orange;
                    }
            }
        }

        /// <summary>
        /// Draws the trail as surface polylines in world space, colored by altitude through
        /// AircraftTrailColorLUT. The line is split wherever the LUT index changes. Each crumb's
        /// index is altitude divided by 25000, times the last index, rounded and clamped. So
        /// altitude 0 gives index 0, and 25000 or more gives the last index.
        /// </summary>
        private void RenderAircraftTrail(
            LineGeometryContext lineGeometryContext,
            Coordinate aircraftLocation,
            Queue<Coordinate> trail)
        {
            lineGeometryContext.Save();

            lineGeometryContext.SetWidth(2);
            lineGeometryContext.SetOutlineWidth(0);
            lineGeometryContext.SetTransform(this.mapTilesManager.CameraSpaceWorldD);

            int heightToHue = 25000;

            bool first = true;
            int lastIndex = -1;

            int AircraftTrailColorLUTMaxIndex = AircraftTrailColorLUT.Length - 1;

            Vector3D crumbWorld = default, crumbNormal = default;

            foreach (Coordinate breadCrumb in trail)
            {
                var hueChange =
                    (int)Math.Max(
                        0,
                        Math.Min(
                            AircraftTrailColorLUTMaxIndex,
                            Math.Round(
                                (breadCrumb.Altitude / heightToHue) *
                                AircraftTrailColorLUTMaxIndex)));

                // The height is passed as 0, so the trail lies on the ellipsoid surface; a crumb's
                // altitude affects only its color.
                Geodesy.LatLonToWorld(
                    Ellipsoid.Default,
                    breadCrumb.LatitudeRad, breadCrumb.LongitudeRad, 0,
                    out crumbWorld,
                    out crumbNormal);

                // The first crumb opens the line. On a later color change, the line up to the
                // current crumb is stroked in the previous color, and a new line starts at that
                // same point so the pieces join without a gap.
                if (first)
                {
                    lineGeometryContext.BeginLine();
                    lineGeometryContext.MoveTo(crumbWorld.X, crumbWorld.Y, crumbWorld.Z);
                    lastIndex = hueChange;
                }
                else
                {
                    lineGeometryContext.LineTo(crumbWorld.X, crumbWorld.Y, crumbWorld.Z);
                    if (hueChange != lastIndex)
                    {
                        lineGeometryContext.SetColor(AircraftTrailColorLUT[lastIndex]);
                        lineGeometryContext.Stroke();
                        lineGeometryContext.BeginLine();
                        lineGeometryContext.MoveTo(crumbWorld.X, crumbWorld.Y, crumbWorld.Z);
                        lastIndex = hueChange;
                    }
                }

                first = false;
            }

            // lastIndex is still -1 only when the trail was empty. Otherwise the open line is
            // extended to the aircraft's current position and stroked in the last crumb's color.
            if (lastIndex != -1)
            {
                Vector3D aircraftWorld = default, aircraftNormal = default;
                Geodesy.LatLonToWorld(
                    Ellipsoid.Default,
                    aircraftLocation.LatitudeRad, aircraftLocation.LongitudeRad, 0,
                    out aircraftWorld,
                    out aircraftNormal);

                lineGeometryContext.LineTo(aircraftWorld.X, aircraftWorld.Y, aircraftWorld.Z);
                lineGeometryContext.SetColor(AircraftTrailColorLUT[lastIndex]);
                lineGeometryContext.Stroke();
            }

            // Pairs with Save above, undoing the width, transform and color changes made here.
            lineGeometryContext.Restore();
        }

        /// <summary>
        /// Draws ATCAircraftFPL as a light gray line through its points, which are used directly as
        /// world coordinates under the camera transform. Null or a single point draws nothing. Each
        /// point after the first is reached with GeodesicTo.
        /// </summary>
        private void RenderATCAircraftFPL(
            LineGeometryContext lineGeometryContext)
        {
            if (ATCAircraftFPL == null || ATCAircraftFPL.Length <= 1) 
                return;


            lineGeometryContext.Save();

            lineGeometryContext.SetTransform(this.mapTilesManager.CameraSpaceWorldD);
            lineGeometryContext.SetColor(new Microsoft.Xna.Framework.Color(192, 192, 192));
            lineGeometryContext.SetOutlineColor(Color.White);
            lineGeometryContext.SetWidth(2);
            lineGeometryContext.SetOutlineWidth(0);

            lineGeometryContext.BeginLine();
            lineGeometryContext.MoveTo(
                ATCAircraftFPL[0].X,
                ATCAircraftFPL[0].Y,
                ATCAircraftFPL[0].Z);
            if (ATCAircraftFPL.Length > 1)
            {
                for (int i = 1; i < ATCAircraftFPL.Length; i++)
                {
                    lineGeometryContext.GeodesicTo(
                        ATCAircraftFPL[i].X,
                        ATCAircraftFPL[i].Y,
                        ATCAircraftFPL[i].Z,
                        Ellipsoid.Default);
                }
            }
            lineGeometryContext.Stroke();

            lineGeometryContext.Restore();
        }

        /// <summary>
        /// Places a small gray glyph, centered, at each trail coordinate in screen space. Unlike
        /// RenderAircraftTrail, it draws no connecting lines and no altitude colors, and the
        /// opacity returned by ToMap is not applied.
        /// </summary>
        private void RenderAircraftBreadcrumbs(
            RenderingContext context,
            Coordinate aircraftLocation,
            Queue<Coordinate> trail)
        {
            foreach (Coordinate c in trail)
            {
                Vector2 position =
                    this.mapTilesManager.ToMap(
                        c.Latitude,
                        c.Longitude,
                        out float opacity);

                var glyphSize =
                    context.MeasureString(this.imageGlyphFontTinnyTiny, "\uE845");

                context.DrawString("\uE845",
                                   position.X - (glyphSize.X / 2),
                                   position.Y - (glyphSize.Y / 2),
                                   this.imageGlyphFontTinnyTiny,
                                   Color.Gray);
            }
        }

        /// <summary>
        /// Draws a light gray line from the aircraft to where it would be after 30 seconds at its
        /// current speed along its yaw. The velocity is in meters per second, so at 100 m/s the
        /// line reaches 3000 m ahead.
        /// </summary>
        private void RenderAircraftProjection(RenderingContext context, NetworkedAircraft aircraft)
        {
            var currentLatLon = aircraft.Location;

            var velocity = aircraft.CurrentVelocity;
            Geodesy.Destination(currentLatLon.LatitudeRad,
                                currentLatLon.LongitudeRad,
                                velocity.Length() * 30,
                                aircraft.CurrentPosition.Yaw,
                                out var computedAcLatRad,
                                out var computedAcLonRad);

            // Destination returns radians, while this ToMap overload takes degrees, so both values
            // are converted first.
            var computedAcLocation = mapTilesManager.ToMap(
                MathHelperD.ToDegrees(computedAcLatRad),
                MathHelperD.ToDegrees(computedAcLonRad),
                out _);

            Vector2 aircraftLocation = mapTilesManager.ToMap(
                aircraft.Location,
                out _);

            context.DrawLine(ref aircraftLocation,
                             ref computedAcLocation,
                             Microsoft.Xna.Framework.Color.LightGray,
                             2f);
        }

        /// <summary>
        /// Draws a glyph at a location, rotated by heading, in one color. Four black copies,
        /// shifted up, right, down and left by ceil(1.5 DPI-scaled pixels), form an outline under
        /// the colored copy. At a scale of 1, 1.5 rounds up to a 2-pixel offset. All five copies
        /// share the location's opacity.
        /// </summary>
        private void RenderAircraft(
            RenderingContext context,
            Coordinate location,
            string icon,
            float heading,
            Microsoft.Xna.Framework.Color color)
        {
            Vector2 position =
                this.mapTilesManager.ToMap(
                    location,
                    out float opacity);

            var glyphSize = context.MeasureString(imageGlyphFont, icon);
            // The rectangle is centered on the origin, so the rotation pushed below turns the
            // glyph about its own center.
            var glyphRect =
                new Microsoft.Xna.Framework.Rectangle(
                    (int)-glyphSize.X / 2,
                    (int)-glyphSize.Y / 2,
                    (int)glyphSize.X,
                    (int)glyphSize.Y);

            context.PushOpacity(opacity);

            float offset = (float)Math.Ceiling(UIUtils.ScaleForCurrentDPI(1.5));

            // Each copy pushes a translation, then a rotation, so the glyph rotates about the
            // shifted point. The two Pops after each copy undo both.
            context.PushTranslation(position.X, position.Y + offset);
            context.PushRotation(heading);
            context.DrawString(icon, ref glyphRect,
                               this.imageGlyphFont,
                               Microsoft.Xna.Framework.Color.Black,
                               VerticalAlignment.Middle,
                               HorizontalAlignment.Middle);
            context.Pop();
            context.Pop();

            context.PushTranslation(position.X + offset, position.Y);
            context.PushRotation(heading);
            context.DrawString(icon, ref glyphRect,
                               this.imageGlyphFont,
                               Microsoft.Xna.Framework.Color.Black,
                               VerticalAlignment.Middle,
                               HorizontalAlignment.Middle);
            context.Pop();
            context.Pop();

            context.PushTranslation(position.X, position.Y - offset);
            context.PushRotation(heading);
            context.DrawString(icon, ref glyphRect,
                               this.imageGlyphFont,
                               Microsoft.Xna.Framework.Color.Black,
                               VerticalAlignment.Middle,
                               HorizontalAlignment.Middle);
            context.Pop();
            context.Pop();

            context.PushTranslation(position.X - offset, position.Y);
            context.PushRotation(heading);
            context.DrawString(icon, ref glyphRect,
                               this.imageGlyphFont,
                               Microsoft.Xna.Framework.Color.Black,
                               VerticalAlignment.Middle,
                               HorizontalAlignment.Middle);
            context.Pop();
            context.Pop();

            context.PushTranslation(position.X, position.Y);
            context.PushRotation(heading);
            context.DrawString(icon, ref glyphRect,
                               this.imageGlyphFont,
                               color,
                               VerticalAlignment.Middle,
                               HorizontalAlignment.Middle);
            context.Pop();
            context.Pop();

            // Removes the opacity pushed before the five copies.
            context.Pop();

        }

        /// <summary>
        /// Plain label above the icon. When the player has an aircraft, the first line is the
        /// altitude difference in hundreds with a sign. For example, traffic at 2750 against a
        /// player at 4000 gives -12.5, which Math.Round takes to -12, shown as "-12". The entity's
        /// short name follows. The text is centered 25 DPI-scaled pixels above the position.
        /// </summary>
        private void RenderAircraftText(
            RenderingContext context,
            NetworkedAircraft airplane,
            Vector2 screenPosition,
            Microsoft.Xna.Framework.Color color)
        {
            stringBuilder.Clear();

            if (SimInterface.Instance.Aircraft != null)
            {
                var deltaFromPlayer = Math.Round(
                    (airplane.CurrentPosition.Altitude -
                     SimInterface.Instance.Aircraft.State.AltitudeMSL) / 100);

                if (deltaFromPlayer >= 0)
                    stringBuilder.Append('+');
                else
                    stringBuilder.Append('-');
                stringBuilder.AppendDecimal((long)Math.Abs(deltaFromPlayer), 2);

                stringBuilder.Append('\n');
            }

            if (airplane.Entity != null)
            {
                stringBuilder.Append(airplane.Entity.ShortName);
            }

            // The font handle is cached in the field after the first lookup; -1 means it has not
            // been looked up yet.
            if (this.aircraftTextFont == -1)
            {
                this.aircraftTextFont =
                    UIUtils.GetFontForCurrentDpi(
                        "SegoeWP",
                        8);
            }

            int farAway =
                UIUtils.ScaleForCurrentDPI(25);

            var textSize = context.MeasureString(aircraftTextFont,
                                                 stringBuilder);

            // The rectangle is centered horizontally on the aircraft, with its vertical center
            // farAway pixels above it; the text is drawn bottom-aligned within it.
            var textRect = new Microsoft.Xna.Framework.Rectangle(
                (int)Math.Floor(screenPosition.X - textSize.X / 2),
                (int)Math.Floor(screenPosition.Y - farAway - textSize.Y / 2),
                (int)Math.Floor(textSize.X),
                (int)Math.Floor(textSize.Y)
            );

            context.DrawString(
                stringBuilder,
                textRect.X, textRect.Y, textRect.Width, textRect.Height,
                aircraftTextFont,
                color,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.Bottom);
        }

        /// <summary>
        /// ATC data block. The icon height is negated so the offsets point right and up on screen.
        /// With a 20×20 icon at (100,100), the line runs from (114,86) to (134,66), and the text
        /// sits above (134,66). A vertical speed above 250 in magnitude adds an up or down glyph.
        /// The text gives type or name, altitude and speed, then extras that depend on the entity
        /// type.
        /// </summary>
        private void RenderAircraftTextATC(
            RenderingContext context,
            NetworkedAircraft aircraft,
            Vector2 screenPosition,
            Vector2 iconSize,
            Color color)
        {
            iconSize.Y *= -1;

            var iconOffset = iconSize * 0.7f;
            var endPosition = screenPosition + iconOffset;
            var textPosition = endPosition + iconSize;

            var glyphSize = context.MeasureString(imageGlyphFontSmall, "\uE83A");
            var bellGlyphSize = context.MeasureString(imageGlyphFontSmall, "\uE872");

            context.DrawLine(ref endPosition, ref textPosition, color, 1.0f);

            if (Math.Abs(aircraft.CurrentPosition.VerticalSpeed) > 250)
            {
                context.DrawString(
                   aircraft.CurrentPosition.VerticalSpeed > 0 ? "\uE83A" : "\uE837",
                   textPosition.X - glyphSize.X / 1,
                   textPosition.Y - glyphSize.Y / 1,
                   imageGlyphFontSmall,
                   color);
            }

            stringBuilder.Clear();

            // airplaneTextTimer is truncated to an integer. Whenever that value is divisible by 3
            // the line shows the type designator, or "UNK" without a model; otherwise it shows the
            // name. A name longer than 20 characters is cut to 17 characters plus "...", which is
            // 20 in total.
            if ((int)airplaneTextTimer % 3 == 0) // aircraft type         
                stringBuilder.Append(aircraft.AircraftDataModel != null ? aircraft.AircraftDataModel.AircraftTypeDesignator : "UNK");
            else // aircraft name
            {
                stringBuilder.Append(aircraft.Name);
                if (stringBuilder.Length > 20)
                {
                    stringBuilder.Remove(17, stringBuilder.Length - 17);
                    stringBuilder.Append("...");
                }
            }

            stringBuilder.Append('\n');

            // Altitude is shown in hundreds, so 12340 appears as 123. A positive assigned altitude
            // of 5000 adds "> 50". Speed is the velocity magnitude converted from meters per
            // second to knots.
            stringBuilder.AppendFormat("{0} ", (int)(aircraft.CurrentPosition.Altitude / 100));

            if(aircraft.FlightProgressStrip != null)
                if (aircraft.FlightProgressStrip.AssignedAltitude > 0)
                    stringBuilder.AppendFormat("> {0} ", aircraft.FlightProgressStrip.AssignedAltitude / 100);

            stringBuilder.AppendFormat("{0}kt", (int)FlightSimUtils.ConvertMetersPerSecToKnots(aircraft.CurrentVelocity.Length()));
            // A tower view adds the distance in nautical miles from the entity's location.
            // Approach, departure and center views add a third line with the strip's
            // AdditionalInfo and next waypoint, unless AdditionalInfo is "----".
            if(Entity.Type == ATCEntityType.Tower)
            {
                Coordinate acLocation = aircraft.Location;
                Coordinate camLocation = Entity.Location;
                stringBuilder.AppendFormat(" {0}NM", (int)FlightSimUtils.ConvertMetersToNauticalMiles((float)Geodesy.Distance(Ellipsoid.Default, acLocation.LatitudeRad, acLocation.LongitudeRad, camLocation.LatitudeRad, camLocation.LongitudeRad)));
            }

            if (Entity.Type == ATCEntityType.Approach ||
                Entity.Type == ATCEntityType.Departure ||
                Entity.Type == ATCEntityType.Center)
            {
                if (aircraft.FlightProgressStrip != null &&
                    aircraft.FlightProgressStrip.AdditionalInfo != "----")
                {
                    stringBuilder.Append('\n');
                    stringBuilder.AppendFormat("{0} {1}", aircraft.FlightProgressStrip.AdditionalInfo, aircraft.FlightProgressStrip.NextWPT);
                }
            }

            string formattedAircraftText = stringBuilder.ToString();

            // Unlike the plain label's font, this one is looked up again on every call.
            int font = UIUtils.GetFontForCurrentDpi("SegoeWP", 11);

            Vector2 textSize = context.MeasureString(font, formattedAircraftText);

            // The text's bottom edge sits at textPosition.Y, so a block with more lines grows
            // upward from the leader line's end.
            context.DrawString(formattedAircraftText, textPosition.X, textPosition.Y - textSize.Y, font, color, true, Color.Black, 1.0f);

            // When a reminder is set, a bell glyph is drawn to the left of the text: first in
            // black, then in light green 1 pixel right and down.
            if (aircraft.FlightProgressStrip != null &&
            aircraft.FlightProgressStrip.IsReminderSet)
            {
                context.DrawString("\uE872", textPosition.X - bellGlyphSize.X * 1.5f, textPosition.Y - textSize.Y, imageGlyphFontSmall, Color.Black);
                context.DrawString("\uE872", textPosition.X - bellGlyphSize.X * 1.5f + 1.0f, textPosition.Y - textSize.Y + 1.0f, imageGlyphFontSmall, Color.LightGreen);
            }
        }

        /// <summary>
        /// Replay label. The distance reference is the current aircraft's location, falling back to
        /// the situation's start location; with neither, nothing is drawn. The name is trimmed to
        /// 20 characters, then a second line gives altitude in hundreds, knots, and rounded
        /// nautical miles.
        /// </summary>
        private void RenderAircraftTextReplay(
            RenderingContext context,
            NetworkedAircraft aircraft,
            Vector2 screenPosition,
            Vector2 iconSize,
            Color color)
        {
            Coordinate startLocation = new Coordinate();

            if (InfiniteRunwayCore.Instance.CurrentAircraft != null && InfiniteRunwayCore.Instance.CurrentAircraft.State != null)
            {
                startLocation = InfiniteRunwayCore.Instance.CurrentAircraft.State.Location;
            }
            else if (InfiniteRunwayCore.Instance.CurrentSituation != null && InfiniteRunwayCore.Instance.CurrentSituation.StartLocation != null)
            {
                startLocation = InfiniteRunwayCore.Instance.CurrentSituation.StartLocation.Location;
            }
            else { return; }

            if (aircraft == null)
                return;

            // Here the aircraft's degree coordinates are converted to radians explicitly before
            // the ellipsoidal distance is taken; the result in meters is turned into rounded
            // nautical miles.
            double distanceNM = Math.Round(FlightSimUtils.ConvertMetersToNauticalMiles((float)Geodesy.Distance(Ellipsoid.Default, startLocation.LatitudeRad, startLocation.LongitudeRad, MathHelperD.ToRadians(aircraft.Location.Latitude), MathHelperD.ToRadians(aircraft.Location.Longitude))));

            stringBuilder.Clear();
            stringBuilder.Append(aircraft.Name);
            UIUtils.TrimString(stringBuilder, 20);

            double speedKnots = Math.Round(FlightSimUtils.ConvertMetersPerSecToKnots(aircraft.CurrentVelocity.Length()));

            stringBuilder.AppendFormat(
                "\n{0} {1}kt {2}NM", 
                Math.Round(aircraft.CurrentPosition.Altitude / 100), 
                speedKnots, 
                distanceNM);

            int font = UIUtils.GetFontForCurrentDpi("Consolas", 9);

            var textSize = context.MeasureString(font, stringBuilder);

            // For text 100×30 at screen position (200,200): offPoint is (230,170) and the text is
            // drawn from (230,140). iconCenter lies half the icon size right of and above the
            // screen position.
            Vector2 offPoint = new Vector2(screenPosition.X + textSize.Y, screenPosition.Y - textSize.Y);

            Vector2 iconCenter = new Vector2(
                screenPosition.X + iconSize.X / 2, 
                screenPosition.Y - iconSize.Y / 2);

            Vector2 textPoint = new Vector2(
                offPoint.X, 
                offPoint.Y - textSize.Y);


            context.DrawLine(ref iconCenter, ref offPoint, color, 1.0f);
            context.DrawString(
                stringBuilder,
                textPoint.X,
                textPoint.Y,
                font, color, true, Microsoft.Xna.Framework.Color.Black, -1.0f);
        }

        /// <summary>
        /// Draws CurrentFlightTrack as surface geodesic segments, returning at once when the track
        /// is empty. Each point marked IsAirplanePosition closes the line so far in light green and
        /// starts a new one at that point. Whatever follows the last such point is stroked in white
        /// at the end.
        /// </summary>
        private void RenderFlightTrack(LineGeometryContext lineGeometryContext)
        {
            if (CurrentFlightTrack.Count == 0)
                return;

            lineGeometryContext.Save();

            lineGeometryContext.SetTransform(this.mapTilesManager.CameraSpaceWorldD);
            lineGeometryContext.SetOutlineWidth(0);
            lineGeometryContext.SetWidth(2);
            
            lineGeometryContext.BeginLine();
            bool firstSegment = true;
            Vector3D positionWorld = default, positionNormal = default;
            foreach (var position in CurrentFlightTrack)
            {
                Geodesy.LatLonToWorld(
                    Ellipsoid.Default,
                    MathHelperD.ToRadians(position.Latitude),
                    MathHelperD.ToRadians(position.Longitude),
                    0,
                    out positionWorld,
                    out positionNormal);

                // The first point only moves the pen; each later point is joined to the one before
                // it with GeodesicTo.
                if(firstSegment)
                {
                    lineGeometryContext.MoveTo(positionWorld.X, positionWorld.Y, positionWorld.Z);
                    firstSegment = false;
                }
                else
                    lineGeometryContext.GeodesicTo(positionWorld.X, positionWorld.Y, positionWorld.Z, Ellipsoid.Default);

                if (position.IsAirplanePosition)
                {
                    lineGeometryContext.SetColor(Microsoft.Xna.Framework.Color.LightGreen);
                    lineGeometryContext.Stroke();
                    lineGeometryContext.BeginLine();
                    lineGeometryContext.MoveTo(positionWorld.X, positionWorld.Y, positionWorld.Z);
                }
            }
            
            // finish last set of line segments
            lineGeometryContext.SetColor(Microsoft.Xna.Framework.Color.White);
            lineGeometryContext.Stroke();

            lineGeometryContext.Restore();
        }
    }
}
