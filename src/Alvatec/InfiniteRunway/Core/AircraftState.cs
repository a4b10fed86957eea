using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// The aircraft's flight state as the aircraft works it out each frame from its physics body;
    /// the autopilot, engines, instruments and cameras read it. Angles are in degrees, altitudes
    /// in feet, speeds in m/s unless the name says knots.
    /// </summary>
    public class AircraftState
    {
        /// <summary>
        /// Body to world (earth-centred) transform.
        /// </summary>
        public MatrixD Transformation { get; set; }

        /// <summary>
        /// East, up and south axes at the aircraft's place (rows 1 to 3), in world space.
        /// </summary>
        public MatrixD TangentFrame { get; set; }

        /// <summary>
        /// Position in the physics frame (metres; X east, Y up, Z south of the physics origin).
        /// </summary>
        public Vector3 Position { get; set; }

        /// <summary>
        /// Latitude and longitude in degrees, altitude in metres.
        /// </summary>
        public Coordinate Location { get; set; }

        public double Latitude => Location.Latitude;

        public float AltitudeMSL { get; set; }

        public float MSLAltitude => AltitudeMSL;

        public float AltitudeAGL { get; set; }

        public float AGL => AltitudeAGL;

        public float HeadingTrue { get; set; }

        public float HeadingMagnetic { get; set; }

        public float Heading => HeadingMagnetic;

        /// <summary>
        /// Direction of travel over the ground.
        /// </summary>
        public float CourseTrue { get; set; }

        /// <summary>
        /// East declination of magnetic north.
        /// </summary>
        public float MagneticDeviation { get; set; }

        /// <summary>
        /// The airport nearest the aircraft, kept by the AirportManager.
        /// </summary>
        public Airport NearestAirport { get; set; }

        public float Pitch { get; set; }

        public float Bank { get; set; }

        /// <summary>
        /// Degrees per second, positive to the right.
        /// </summary>
        public float TurnRate { get; set; }

        public float VerticalSpeed { get; set; }

        public float GroundSpeed { get; set; }

        public float GroundSpeedKts { get; set; }

        /// <summary>
        /// Ground speed along the nose, negative when rolling backwards.
        /// </summary>
        public float LocalGroundSpeedKts { get; set; }

        /// <summary>
        /// Velocity through the air in the physics frame.
        /// </summary>
        public Vector3 TrueAirspeedVector { get; set; }

        public float TrueAirspeed { get; set; }

        public float IndicatedAirspeed { get; set; }

        public float IndicatedAirspeedKts { get; set; }

        public float MachNumber { get; set; }

        /// <summary>
        /// Body-frame acceleration in m/s² (X right, Y up, Z back).
        /// </summary>
        public Vector3 Acceleration { get; set; }

        public float GForce { get; set; }

        /// <summary>
        /// The most and least G felt since the aircraft was made (1 g in level flight).
        /// </summary>
        public float MaxGForce { get; set; } = 1;

        public float MinGForce { get; set; } = 1;

        /// <summary>
        /// Sideways acceleration in g, positive to the right: what the slip ball shows.
        /// </summary>
        public float SideForce { get; set; }

        public float MaxIndicatedAirspeedKts { get; set; }

        /// <summary>
        /// Metres from the camera to the aircraft, and the aircraft's size on the screen in cm.
        /// </summary>
        public float DistanceFromCamera { get; set; }

        public float ScreenCoverageCm { get; set; }

        /// <summary>
        /// Angle of attack (Pitch) and sideslip (Yaw) of the airflow on the body.
        /// </summary>
        public (float Pitch, float Yaw) AngleOfAttack { get; set; }

        public bool IsOnGround { get; set; }

        public bool IsBraking { get; set; }

        public bool IsCrashed { get; set; }

        public bool IsPushbackActive { get; set; }

        public bool EngineDie { get; set; }

        public bool WindshearDisconnectAutopilot { get; set; }

        public GearState GearState { get; set; }

        public bool Spoilers { get; set; }

        public SpoilerCommandState SpoilersCommandState { get; set; }

        public bool ReverseThrustState { get; set; }

        public bool LandingLightsSwitch { get; set; }

        /// <summary>
        /// Fuel left in all tanks, kg.
        /// </summary>
        public float FuelRemaining { get; set; }
    }
}
