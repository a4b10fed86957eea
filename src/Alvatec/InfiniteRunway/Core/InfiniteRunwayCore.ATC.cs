using System;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Alvatec.InfiniteRunway.ATC;
using RenleLix.Cloud.Multiplayer.Shared;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// Air traffic control with the other players of the live session.
    /// </summary>
    public partial class InfiniteRunwayCore
    {
        public ATCManager ATCManager { get; private set; }

        partial void InitializeATC()
        {
            ATCManager = new ATCManager();
        }

        partial void UpdateATC(float dt)
        {
            ATCManager.Update(dt);
            // A flight in a live session reports the aircraft to it every frame; in a replayed
            // session the aircraft is where the recording's pilot reported it.
            var world = NetworkedATCWorld.Instance;
            if (Aircraft == null || world == null || world.ConnectionState != ConnectionState.Online)
                return;
            if (CloudService.ReplayMode)
                FollowReport(ATCManager.GetAircraftByEntityID(LiveReplaySystem.UserID)?.CurrentPosition);
            else if (world.Entity is AirplaneEntity entity)
                entity.SendPositionReport(GetPositionReport(entity.ID, Aircraft.State));
        }

        /// <summary>
        /// Places the aircraft at the report's place (degrees, feet), nose on its heading, moving
        /// with its velocity.
        /// </summary>
        private void FollowReport(PositionReport report)
        {
            if (report == null)
                return;
            Geodesy.LatLonToTagentFrame(Ellipsoid.Default, MathHelperD.ToRadians(report.Latitude), MathHelperD.ToRadians(report.Longitude), FlightSimUtils.ConvertFeetToMeters((float)report.Altitude),
                -report.Yaw, 0, 0, out MatrixD transform);
            Aircraft.SetAircraftPosition(transform, new Vector3D(report.XVelocity, report.YVelocity, report.ZVelocity), Microsoft.Xna.Framework.Vector3.Zero, false);
        }

        /// <summary>
        /// The aircraft's place (world frame, metres), orientation and velocity over the ground; the place, heading
        /// and altitude the ATC messages read (degrees, radians, feet) stay with the sender.
        /// </summary>
        private static PositionReport GetPositionReport(Guid emitterID, AircraftState state)
        {
            MatrixD frame = state.TangentFrame;
            double course = MathHelperD.ToRadians(state.CourseTrue);
            Vector3D position = state.Transformation.Translation;
            Vector3D velocity = frame.Forward * (state.GroundSpeed * Math.Cos(course)) + frame.Right * (state.GroundSpeed * Math.Sin(course)) + frame.Up * state.VerticalSpeed;
            Quaternion orientation = Quaternion.CreateFromRotationMatrix(state.Transformation.ToMatrix());
            return new PositionReport
            {
                EmitterID = emitterID,
                XPosition = position.X,
                YPosition = position.Y,
                ZPosition = position.Z,
                XVelocity = (float)velocity.X,
                YVelocity = (float)velocity.Y,
                ZVelocity = (float)velocity.Z,
                IsOnGround = state.IsOnGround,
                OrientationX = orientation.X,
                OrientationY = orientation.Y,
                OrientationZ = orientation.Z,
                OrientationW = orientation.W,
                IndicatedAirspeed = (ushort)(state.IndicatedAirspeed * 100),
                Latitude = state.Location.Latitude,
                Longitude = state.Location.Longitude,
                Altitude = state.AltitudeMSL,
                Yaw = (float)MathHelperD.ToRadians(state.HeadingTrue)
            };
        }
    }
}
