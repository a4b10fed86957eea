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
            // A flight in a live session reports the aircraft to it every frame.
            var world = NetworkedATCWorld.Instance;
            if (Aircraft != null && world != null && world.ConnectionState == ConnectionState.Online && world.Entity is AirplaneEntity entity)
                entity.SendPositionReport(GetPositionReport(entity.ID, Aircraft.State));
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
