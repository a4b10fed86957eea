/*
 * Plots traffic on a circular map centred on the player's aircraft. Each ATC airplane's geodesic
 * bearing and distance are scaled onto the map radius and drawn as a diamond, labelled with
 * relative altitude in hundreds and marked with a climb or descent arrow when vertical speed is
 * large. The class's shared stringBuilder is cleared and reused for every label.
 */
using Alvatec.InfiniteRunway.Core;
using Alvatec.Framework;
using System;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Traffic from the ATC world drawn on the maps.
    /// </summary>
    public partial class InstrumentUtils
    {
        public static void DrawTraffic(RenderingContext rc, int radius, double altitude, float heading, double aircraftLatitude, double aircraftLongitude, int centerX, int centerY, int maxRange, int font)
        {
            // If the core, the ATC manager or its list is missing, nothing is drawn.
            if (InfiniteRunwayCore.Instance != null &&
                InfiniteRunwayCore.Instance.ATCManager != null &&
                InfiniteRunwayCore.Instance.ATCManager.Airplanes != null)
            {
                foreach (var airplane in InfiniteRunwayCore.Instance.ATCManager.Airplanes)
                {
                    // Airplanes without a current position are skipped; the map position comes
                    // from Location, while altitude and vertical speed come from CurrentPosition.
                    if (airplane.CurrentPosition != null)
                    {
                        double aircraftLatitudeRadians = MathHelperD.ToRadians(aircraftLatitude);
                        double aircraftLongitudeRadians = MathHelperD.ToRadians(aircraftLongitude);
                        double airplaneLatitudeRadians = MathHelperD.ToRadians(airplane.Location.Latitude);
                        double airplaneLongitudeRadians = MathHelperD.ToRadians(airplane.Location.Longitude);
                        // Positive when the airplane is above the player, which picks whether the
                        // label goes above or below the diamond.
                        double airplaneAltitudeMeters = airplane.CurrentPosition.Altitude - altitude;
                        float relativeBearing = FlightSimUtils.ConvertTrueToMagneticHeading((float)Geodesy.Bearing(aircraftLatitudeRadians, aircraftLongitudeRadians, airplaneLatitudeRadians, airplaneLongitudeRadians));
                        float relativeDistanceNauticalMiles = FlightSimUtils.ConvertMetersToNauticalMiles((float)Geodesy.Distance(Ellipsoid.Default, aircraftLatitudeRadians, aircraftLongitudeRadians, airplaneLatitudeRadians, airplaneLongitudeRadians));

                        int maxNM = maxRange;
                        // Distance is scaled so maxRange reaches the rim: 5 NM with radius 200 and
                        // maxRange 20 lands 50 pixels from the centre.
                        float normalizedDistance = relativeDistanceNauticalMiles * radius / maxNM;

                        // Subtracting 90 degrees turns a north-up bearing into a screen angle from
                        // the +x axis, and heading, already in radians, is subtracted to rotate
                        // the map: bearing 90 with heading 0 gives angle 0, to the right of
                        // centre.
                        double relativeBearingRadians = MathHelperD.ToRadians(relativeBearing - 90) - heading;
                        double x = Math.Cos(relativeBearingRadians);
                        double y = Math.Sin(relativeBearingRadians);

                        float rectX = (float)(centerX + (x * normalizedDistance));
                        float rectY = (float)(centerY + (y * normalizedDistance));

                        rc.PushTranslation(rectX, rectY);
                        // The 45-degree turn makes the square a diamond; both pushes are undone by
                        // the two Pops.
                        rc.PushRotation(Microsoft.Xna.Framework.MathHelper.ToRadians(45));

                        int size = 15;

                        rc.BeginPath();
                        rc.AddRectangle(-size / 2, -size / 2, size, size);
                        rc.Fill(Microsoft.Xna.Framework.Color.Black);
                        rc.Stroke(Microsoft.Xna.Framework.Color.White, 2);
                        rc.ClosePath(false);

                        rc.Pop();
                        rc.Pop();

                        Microsoft.Xna.Framework.Rectangle altBounds = Microsoft.Xna.Framework.Rectangle.Empty;

                        stringBuilder.Clear();

                        // Traffic above is labelled above the diamond with a leading "+"; traffic
                        // level or below is labelled beneath it.
                        if (airplaneAltitudeMeters > 0)
                        {
                            altBounds.X = (int)rectX - 25;
                            altBounds.Y = (int)rectY - 20 - 20;
                            altBounds.Width = 50;
                            altBounds.Height = 25;

                            stringBuilder.Append("+");
                        }
                        else if (airplaneAltitudeMeters <= 0)
                        {
                            altBounds.X = (int)rectX - 25;
                            altBounds.Y = (int)rectY + 24;
                            altBounds.Width = 50;
                            altBounds.Height = 25;
                        }

                        // The difference is shown in hundreds: 1250 becomes 12.5, which
                        // Math.Round's default to-even rounding makes 12.
                        stringBuilder.AppendDecimal((long)Math.Round(airplaneAltitudeMeters / 100), 2, false);
                        rc.DrawString(stringBuilder, altBounds.X, altBounds.Y, altBounds.Width, altBounds.Height, font, Microsoft.Xna.Framework.Color.White, TextFormatFlags.Bottom | TextFormatFlags.Right);

                        float verticalSpeed = airplane.CurrentPosition.VerticalSpeed;

                        // Only vertical speeds beyond 100 either way get an arrow; rotation 0
                        // points it up for climbs and 180 down for descents, placed size plus 5
                        // right of the diamond.
                        if (Math.Abs(verticalSpeed) > 100)
                        {
                            rc.PushTranslation(rectX + size + 5, rectY);
                            rc.PushRotation(verticalSpeed > 100 ? Microsoft.Xna.Framework.MathHelper.ToRadians(0) : Microsoft.Xna.Framework.MathHelper.ToRadians(180));

                            rc.BeginPath();
                            // With integer division, size / 2 is 7, so the shaft runs from -7 to 7
                            // with two 5-pixel barbs at its top end.
                            rc.AddLine(0, -size / 2, 0, size / 2);
                            rc.AddLine(0, -size / 2, 5, (-size / 2) + 5);
                            rc.AddLine(0, -size / 2, -5, (-size / 2) + 5);
                            rc.Stroke(Microsoft.Xna.Framework.Color.White, 2);
                            rc.ClosePath(false);

                            rc.Pop();
                            rc.Pop();
                        }
                    }
                }
            }
        }
    }
}
