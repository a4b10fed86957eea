/*
 * Places the camera straight above the user's aircraft at a zoomable height. Update turns the zoom
 * commands into a target distance, clamps it between just above the aircraft and a fixed ceiling,
 * and eases the actual distance toward it. It then builds a tangent frame at the aircraft's
 * latitude and longitude and sets the view from it. Activate seeds both distances once, so later
 * activations keep the last zoom.
 */
using System;

using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Camera that watches the simulation from top of earth.
    /// </summary>
    public class EarthCamera : CameraBase
    {
        private MatrixD tangentFrame = MatrixD.Identity;
        private double maxDistance = 7500000.0;

        /// <summary>
        /// Current camera height in meters, passed as the height argument when the tangent frame is
        /// built.
        /// </summary>
        private double distance;
        private double targetDistance;

        private bool initialized;

        /// <summary>
        /// Initializes a new instance of the <see cref="EarthCamera"/> class.
        /// </summary>
        public EarthCamera()
            : base()
        {
            distance = 0;
            targetDistance = 0;
            ShowAircraftModel = true;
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
            // Zoom rate scales with the current distance, so at 1000 m holding a zoom key for 0.1
            // s moves the target 100 m.
            double speed = distance;

            if (InfiniteRunwayGame.Instance.CommandManager.CameraZoomIn.IsPressed)
                targetDistance -= speed * dt;

            if (InfiniteRunwayGame.Instance.CommandManager.CameraZoomOut.IsPressed)
                targetDistance += speed * dt;

            if (UserAircraft.Instance != null)
                targetDistance = Math.Max(FlightSimUtils.ConvertFeetToMeters(UserAircraft.Instance.State.AltitudeMSL + 50), Math.Min(maxDistance, targetDistance));

            // Closes dt * 10 of the gap each frame, so at dt = 0.016 the distance moves 16% of the
            // way to the target.
            distance += (targetDistance - distance) * dt * 10;

            // With no aircraft the view stays where it was.
            if (UserAircraft.Instance != null)
            {
                Geodesy.LatLonToTagentFrame(Ellipsoid.Default, MathHelperD.ToRadians(UserAircraft.Instance.State.Location.Latitude), MathHelperD.ToRadians(UserAircraft.Instance.State.Location.Longitude), distance, 0, 0, 0, out tangentFrame);
                // The eye sits at the frame's translation and looks at the zero vector, with the
                // frame's Forward as the up direction.
                SetViewMatrix(tangentFrame.Translation, Vector3D.Zero, tangentFrame.Forward);
            }

            base.Update(dt);
        }

        /// <summary>
        /// Called when camera is activated.
        /// </summary>
        internal override void Activate()
        {
            if (!initialized)
            {
                if (distance == 0)
                {
                    if (UserAircraft.Instance != null)
                        distance = Math.Max(FlightSimUtils.ConvertFeetToMeters(UserAircraft.Instance.State.AltitudeMSL+500), Math.Min(maxDistance, targetDistance));
                    targetDistance = distance;
                }
                else
                {
                    // 152.4 m is 500 ft, added to the start airport's altitude.
                    distance = InfiniteRunwayCore.Instance.CurrentSituation.StartLocation.AirportDefinition.Location.Altitude + 152.4;
                    targetDistance = distance;
                }
                initialized = true;
            }

            // Placeholder frame at latitude and longitude 0 until the next Update rebuilds it over
            // the aircraft.
            Geodesy.LatLonToTagentFrame(Ellipsoid.Default, 0, 0, distance, 0, 0, 0, out tangentFrame);

            base.Activate();
        }
    }
}
