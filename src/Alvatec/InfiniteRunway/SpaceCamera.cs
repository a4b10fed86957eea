/*
 * Flies the camera along a slowly drifting path over the earth at a fixed altitude, with a field
 * of view that swings back and forth. The constructor turns the altitude from feet into meters,
 * and Activate seeds the latitude and longitude from the aircraft or from a fixed point. Each
 * Update sets the field of view from a counter, builds a tangent frame at the current position,
 * advances the counter and position, and assigns the frame to Transform. The zoom commands adjust
 * the step size and the target distance.
 */
using System;

using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway

{
    /// <summary>
    /// Camera which shows out to the horizon or space..
    /// </summary>
    public class SpaceCamera : CameraBase
    {
        private MatrixD tangentFrame = MatrixD.Identity;
        private double maxDistance = 7500000.0;

        private double distance;
        private double targetDistance;

        private bool initialized;
        /// <summary>
        /// Slow clock that drives both the field of view swing and the position drift.
        /// </summary>
        private double counter = 0;

        public SpaceCamera(double altitude = 131000.0)
            : base()
        {
            distance = 0;
            targetDistance = 0;
            this.altitude = FlightSimUtils.ConvertFeetToMeters(altitude);
        }

        public override string ToString()
        {
            return "Top";
        }

        /// <summary>
        /// Called when camera is updated.
        /// </summary>
        /// <param name="dt">Time in seconds since last frame.</param>
        public override void Update(double dt)
        {
            // At the default 131000 ft (about 39929 m) this gives a step of about 0.0002; holding
            // zoom in raises it about 10500 times, to roughly 2.1.
            double speed = altitude * 0.000000005f;

            if (InfiniteRunwayGame.Instance.CommandManager.CameraZoomIn.IsPressed)
                speed *= 10500;

            if (InfiniteRunwayGame.Instance.CommandManager.CameraZoomOut.IsPressed)
                targetDistance += speed * dt;

            if (UserAircraft.Instance != null)
                targetDistance = Math.Max(FlightSimUtils.ConvertFeetToMeters(UserAircraft.Instance.State.AltitudeMSL + 50), Math.Min(maxDistance, targetDistance));

            distance += (targetDistance - distance) * dt * 10;

            // cos * 1.5 spans ±1.5 rad, about ±85.9°, so after the clamp Fov ranges from 5.2° to
            // about 85.9°.
            double roll = Math.Cos(counter * 10000) * 1.5;
            Fov = Math.Min(100, Math.Max(MathHelperD.ToDegrees(roll), 5.2));

            // The frame uses the latitude and longitude from before this frame's drift, with fixed
            // extra angles of 90°, -20° and 0.
            Geodesy.LatLonToTagentFrame(Ellipsoid.Default, latitude, longitude, altitude, MathHelperD.ToRadians(90), MathHelperD.ToRadians(-20), 0, out tangentFrame);

            // counter * 10000 grows by exactly dt, so the field of view cosine repeats about every
            // 2π seconds.
            counter += dt * 0.0001;
            latitude += Math.Sin(counter * 0.01) * 0.05f;
            // The step is added per frame, not scaled by dt, so drift speed follows the frame
            // rate.
            longitude += Math.Cos(counter) * speed;

            Transform = tangentFrame;
           
            base.Update(dt);
        }

        /// <summary>
        /// Called when camera is activated and sets defaults.
        /// </summary>
        internal override void Activate()
        {
            if (!initialized)
            {
                if (distance == 0)
                {
                    if (UserAircraft.Instance != null)
                        distance = Math.Max(FlightSimUtils.ConvertFeetToMeters(UserAircraft.Instance.State.AltitudeMSL + 500), Math.Min(maxDistance, targetDistance));
                    targetDistance = distance;
                }
                else
                {
                    distance = InfiniteRunwayCore.Instance.CurrentSituation.StartLocation.AirportDefinition.Location.Altitude + 152.4;
                    targetDistance = distance;
                }
                initialized = true;
            }

            Geodesy.LatLonToTagentFrame(Ellipsoid.Default, 0, 0, distance, 0, 0, 0, out tangentFrame);

            if (UserAircraft.Instance != null)
            {
                // Stored in radians because Update passes them to the tangent frame as is.
                latitude = MathHelperD.ToRadians(UserAircraft.Instance.State.Location.Latitude);
                longitude = MathHelperD.ToRadians(UserAircraft.Instance.State.Location.Longitude);
            }
            else
            {
                // Fallback start point when there is no user aircraft.
                latitude = MathHelperD.ToRadians(37);
                longitude = MathHelperD.ToRadians(-133);
            }

            base.Activate();
        }
    }
}
