/*
 * Draws a heading-up map of the active flight plan into a screen rectangle. Render looks up the
 * aircraft and flight plan state handles and the fonts on its first call, then reads position,
 * heading and the next waypoint index. It parses the route and coordinate strings into static
 * parallel arrays only when the flight plan update time differs from the caller's
 * lastFPLUpdateTime. Each waypoint is placed by its bearing and distance from the aircraft, scaled
 * so that range nautical miles span the width of the bounds. Legs, diamond markers and name labels
 * are drawn, with the next waypoint in magenta. Handles and parsed data are static, so all
 * instances share them.
 */
using System;
using System.Text;

using Microsoft.Xna.Framework;

using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway
{
    internal class GarminMap
    {
        /// <summary>
        /// Static and shared by every instance; each stays Invalid until the first Render looks it
        /// up, and Destroy sets it back to Invalid.
        /// </summary>
        private static StateHandle headingState = StateHandle.Invalid;
        private static StateHandle latitudeState = StateHandle.Invalid;
        private static StateHandle longitudeState = StateHandle.Invalid;

        private static StateHandle flightplanUpdateTimeState = StateHandle.Invalid;
        private static StateHandle flightPlanRouteState = StateHandle.Invalid;
        private static StateHandle flightPlanCoordinatesState = StateHandle.Invalid;
        private static StateHandle flightPlanNextWptNameState = StateHandle.Invalid;
        private static StateHandle flightPlanNextWptIndexState = StateHandle.Invalid;

        /// <summary>
        /// Parallel arrays in which index i is waypoint i. They stay null until a plan parses, and
        /// until then Render draws nothing, including the indicators.
        /// </summary>
        private static double[] fplLatitudes;
        private static double[] fplLongitudes;
        private static string[] fplNames;

        private static StringBuilder stringBuilder = new StringBuilder();

        /// <summary>
        /// Zero means the font is not loaded yet; both sizes are loaded together.
        /// </summary>
        private static int fontDejaVuSansCondensedBold8 = 0;
        private static int fontDejaVuSansCondensedBold14 = 0;

        public GarminMap()
        {
        }

        /// <summary>
        /// Renders the map.
        /// </summary>
        /// <param name="rc">Rendering context</param>
        /// <param name="bounds">Rectangle onscreen area where the map shall be rendered into</param>
        /// <param name="lastFPLUpdateTime">Last time route path has been changed</param>
        /// <param name="magneticDeviation">Magnetic deviation / declination in radians</param>
        /// <param name="range">Range of the map context in Nautical Miles</param>
        /// <param name="renderIndicators">Whether renders heading up/mode and map range indicators</param>
        public void Render(RenderingContext rc, ref Rectangle bounds, ref long lastFPLUpdateTime, ref float magneticDeviation, ref int range, Vector2D fplOffset, bool renderIndicators = true)
        {
            // headingState alone acts as the sentinel for all eight lookups, which run together.
            if (headingState == StateHandle.Invalid)
            {
                headingState = StateManager.GetHandle("aircraft/0/heading_magnetic");
                latitudeState = StateManager.GetHandle("aircraft/0/latitude");
                longitudeState = StateManager.GetHandle("aircraft/0/longitude");
                flightplanUpdateTimeState = StateManager.GetHandle("aircraft/0/flightplan/last_update_time");
                flightPlanRouteState = StateManager.GetHandle("aircraft/0/flightplan/route");
                flightPlanCoordinatesState = StateManager.GetHandle("aircraft/0/flightplan/coordinates");
                flightPlanNextWptNameState = StateManager.GetHandle("aircraft/0/flightplan/next_waypoint_name");
                flightPlanNextWptIndexState = StateManager.GetHandle("aircraft/0/flightplan/next_waypoint_index");
            }

            if (fontDejaVuSansCondensedBold8 == 0)
            {
                fontDejaVuSansCondensedBold8 = rc.GetFont("DejaVuSansCondensed-Bold", 8);
                fontDejaVuSansCondensedBold14 = rc.GetFont("DejaVuSansCondensed-Bold", 14);
            }

            // These zero defaults stay in use whenever a handle did not resolve.
            double latitude = 0, longitude = 0;
            float heading = 0;
            if (latitudeState != StateHandle.Invalid)
                StateManager.GetValue<double>(latitudeState, out latitude);
            if (longitudeState != StateHandle.Invalid)
                StateManager.GetValue<double>(longitudeState, out longitude);
            if (headingState != StateHandle.Invalid)
                StateManager.GetValue<float>(headingState, out heading);

            long flightPlanUpdateTime = 0;
            if (flightplanUpdateTimeState != StateHandle.Invalid)
                StateManager.GetValue<long>(flightplanUpdateTimeState, out flightPlanUpdateTime);

            // -1 matches no loop index, so no waypoint is highlighted unless the state supplies
            // one.
            int nextFightPlanWptIndex = -1;
            if (flightPlanNextWptIndexState != StateHandle.Invalid)
                StateManager.GetValue(flightPlanNextWptIndexState, out nextFightPlanWptIndex);

            // The caller keeps its own last-seen time through the ref parameter. That time is
            // updated even when parsing fails, so a bad plan is not parsed again until the state
            // time changes.
            if (lastFPLUpdateTime != flightPlanUpdateTime)
            {
                string route = string.Empty, coordinates = string.Empty;
                if (flightPlanRouteState != StateHandle.Invalid)
                    StateManager.GetValue<string>(flightPlanRouteState, out route);
                if (flightPlanCoordinatesState != StateHandle.Invalid)
                    StateManager.GetValue<string>(flightPlanCoordinatesState, out coordinates);
                lastFPLUpdateTime = 0;
                lastFPLUpdateTime = flightPlanUpdateTime;

                // The route holds comma-separated names, and the coordinates hold space-separated
                // "lat,lon" groups in degrees; for example, "A,B" with "10.5,20.25 11,21" gives
                // two waypoints.
                if (!string.IsNullOrEmpty(route) && !string.IsNullOrEmpty(coordinates))
                {
                    string[] routeWpts, coordinatesWpts;
                    routeWpts = route.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    coordinatesWpts = coordinates.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    // When the counts differ, the arrays from the previous successful parse stay
                    // in place.
                    if (routeWpts.Length == coordinatesWpts.Length)
                    {
                        fplLatitudes = new double[routeWpts.Length];
                        fplLongitudes = new double[routeWpts.Length];
                        fplNames = new string[routeWpts.Length];
                        for (int i = 0; i < routeWpts.Length; i++)
                        {
                            string name = routeWpts[i];
                            string[] coordsWpt = coordinatesWpts[i].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                            // TryParse writes 0 on failure, so a missing or malformed part becomes
                            // 0; the invariant culture makes "." the decimal separator.
                            if (coordsWpt.Length > 0)
                                double.TryParse(coordsWpt[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out fplLatitudes[i]);
                            if (coordsWpt.Length > 1)
                                double.TryParse(coordsWpt[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out fplLongitudes[i]);
                            fplNames[i] = name;
                        }
                    }
                }
            }

            // The aircraft sits at the bottom centre of the bounds, shifted by fplOffset, and
            // every waypoint is placed relative to this point.
            double x = bounds.Center.X + fplOffset.X;
            double y = bounds.Bottom + fplOffset.Y;

            if (fplLatitudes != null && fplLongitudes != null)
            {
                double planeLatitude = MathHelperD.ToRadians(latitude);
                double planeLongitude = MathHelperD.ToRadians(longitude);

                double lastX = x;
                double lastY = y;

                int width = bounds.Width;

                rc.PushClip(bounds);
                for (int i = 0; i < fplLatitudes.Length; i++)
                {
                    double latitudeWpt = MathHelperD.ToRadians(fplLatitudes[i]);
                    double longitudeWpt = MathHelperD.ToRadians(fplLongitudes[i]);

                    // Calculate distance in nm from aircraft position to waypoint
                    float heading_deg = FlightSimUtils.ConvertTrueToMagneticHeading((float)Geodesy.Bearing(planeLatitude, planeLongitude, latitudeWpt, longitudeWpt), magneticDeviation);
                    float distToWayPoint = FlightSimUtils.ConvertMetersToNauticalMiles((float)Geodesy.Distance(Ellipsoid.Default, planeLatitude, planeLongitude, latitudeWpt, longitudeWpt));
                    // Converts nautical miles to pixels so that range spans the full width; for
                    // example, 5 nm at range 10 on a 400 px wide map is 200 px.
                    float distToWptPx = (((float)distToWayPoint) * width / (float)range);
                    // Subtracting 90° turns north to screen up, since y grows downward and an
                    // angle of -90° gives cos 0 and sin -1. Subtracting the aircraft heading then
                    // rotates the map heading-up. For example, a bearing of 90° with heading 0
                    // gives angle 0, so the waypoint is drawn to the right.
                    double hdgAngle = MathHelperD.ToRadians(heading_deg - 90f) - heading;
                    double x1 = Math.Cos(hdgAngle);
                    double y1 = Math.Sin(hdgAngle);
                    float circleX = (float)(x + (x1 * distToWptPx));
                    float circleY = (float)(y + (y1 * distToWptPx));

                    int flags = 0;
                    // For the first waypoint the leg starts and ends at the same point, so no line
                    // is drawn from the aircraft to it.
                    if (i == 0)
                    {
                        lastX = circleX;
                        lastY = circleY;
                    }

                    Color stroke = Color.White;

                    Color strokeNextWpt = Color.Black;

                    Color textFillNextWpt = Color.White;
                    Color textStrokeNextWpt = Color.Black;

                    // The next waypoint gets a magenta leg and marker and a magenta label on a
                    // black box; other waypoints get black text on a white box.
                    if (nextFightPlanWptIndex == i)
                    {
                        stroke = Color.Magenta;

                        strokeNextWpt = Color.Magenta;

                        textFillNextWpt = Color.Black;
                        textStrokeNextWpt = Color.White;
                    }

                    // Draws the leg from the previous waypoint to this one, 5 px wide.
                    rc.BeginPath();
                    rc.MoveTo((int)lastX, (int)lastY);
                    rc.LineTo(circleX, circleY);
                    rc.Stroke(stroke, 5f);
                    rc.ClosePath();

                    // When bit 0 of flags is set, the diamond and the label are skipped; flags is
                    // 0 here, so both are drawn.
                    if ((flags & 0x1) == 0)
                    {
                        // The diamond reaches 5 px from the centre in each direction and is
                        // stroked below at the default width.
                        int size = 5;
                        rc.MoveTo((float)circleX, (float)(circleY - size));
                        rc.LineTo((float)(circleX + size), (float)(circleY));
                        rc.LineTo((float)(circleX), (float)(circleY + size));
                        rc.LineTo((float)(circleX - size), (float)(circleY));
                        rc.LineTo((float)(circleX), (float)(circleY - size));
                    }

                    rc.Stroke(stroke);
                    rc.ClosePath();

                    if ((flags & 0x1) == 0)
                    {
                        Vector2 textSize = rc.MeasureString(fontDejaVuSansCondensedBold14, fplNames[i]);
                        // The label is centred horizontally on the waypoint, with its top 35 px
                        // above it.
                        Rectangle textRect = new Rectangle((int)(circleX - (textSize.X / 2)), (int)(circleY - 35), (int)textSize.X, (int)textSize.Y);
                        rc.DrawRectangle(textRect, textFillNextWpt, textStrokeNextWpt);
                        rc.DrawString(fplNames[i], textRect.X, textRect.Y, textRect.Width, textRect.Height, fontDejaVuSansCondensedBold14, strokeNextWpt, TextFormatFlags.Center | TextFormatFlags.VCenter);
                    }

                    lastX = circleX;
                    lastY = circleY;
                }

                // This block sits inside the null check, so the indicators appear only once a plan
                // has been parsed.
                if (renderIndicators)
                {
                    stringBuilder.Clear();
                    stringBuilder.Append("HDG UP");

                    // mode up
                    Rectangle modeRect = new Rectangle(bounds.X + 2, bounds.Y + 2, 50, 15);
                    rc.DrawRectangle(modeRect, Color.Black, Color.LightGray, 1f, 4f);
                    rc.DrawString(stringBuilder, modeRect.X, modeRect.Y, modeRect.Width, modeRect.Height, fontDejaVuSansCondensedBold8, InstrumentUtils.GarminBlue, TextFormatFlags.Center | TextFormatFlags.VCenter);

                    // map range
                    stringBuilder.Clear();
                    // Produces the range followed by " NM", for example "10 NM".
                    stringBuilder.AppendDecimal(range);
                    stringBuilder.Append(" NM");

                    // The range box is stacked 5 px below the mode box and is 60 px wide.
                    modeRect = new Rectangle(bounds.X + 2, modeRect.Bottom + 5, 60, 15);
                    rc.DrawRectangle(modeRect, Color.Black, Color.LightGray, 1f, 4f);
                    rc.DrawString(stringBuilder, modeRect.X, modeRect.Y, modeRect.Width, modeRect.Height, fontDejaVuSansCondensedBold8, InstrumentUtils.GarminBlue, TextFormatFlags.Center | TextFormatFlags.VCenter);
                }


                // Pairs with PushClip so that the clip to bounds does not carry over to later
                // drawing.
                rc.Pop();
            }
        }

        /// <summary>
        /// Dispose objects / unreference shared objects
        /// </summary>
        public void Destroy()
        {
            // Resets only the shared handles, which affects every instance; the next Render looks
            // them up again.
            headingState = StateHandle.Invalid;
            latitudeState = StateHandle.Invalid;
            longitudeState = StateHandle.Invalid;
            flightplanUpdateTimeState = StateHandle.Invalid;
            flightPlanRouteState = StateHandle.Invalid;
            flightPlanCoordinatesState = StateHandle.Invalid;
            flightPlanNextWptNameState = StateHandle.Invalid;
            flightPlanNextWptIndexState = StateHandle.Invalid;
        }
    }
}
