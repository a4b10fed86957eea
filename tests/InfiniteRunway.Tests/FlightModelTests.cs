using Alvatec.InfiniteRunway.Core;
using Alvatec.Physics;
using Alvatec.Physics.BEPU;
using BEPUphysics.Collidables;
using Microsoft.Xna.Framework;
using Xunit;

namespace InfiniteRunway.Tests
{
    /// <summary>
    /// A 1000 kg aircraft on three wheels (nose wheel unbraked, two braked main wheels with
    /// friction 0.8) stands on a flat runway mesh in the engine's space. The physics body feels
    /// no gravity of its own, so each step the aircraft's weight and engine thrust go in as local
    /// impulses through AddLocalForceAtLocalPosition, the way the aircraft hands over its forces.
    /// </summary>
    public class FlightModelTests
    {
        const float Mass = 1000f;
        const float G = 9.81f;
        const float Dt = 1f / 60f;
        // Full throttle: 300 kg of thrust, 2943 N.
        const float Thrust = 300f * G;

        static (BEPUPhysicsEngine, IAircraftPhysics) OnRunway()
        {
            BEPUPhysicsEngine engine = new BEPUPhysicsEngine { TimeStep = Dt };
            engine.Initialize();
            engine.Space.Add(new StaticMesh(
                new[] { new Vector3(-30, 0, -2000), new Vector3(30, 0, -2000), new Vector3(30, 0, 100), new Vector3(-30, 0, 100) },
                new[] { 0, 1, 2, 0, 2, 3 }));
            AircraftConfiguration configuration = new AircraftConfiguration
            {
                Weight = Mass,
                WeightPointDefinitions = new[] { new WeightPointDefinition(Vector3.Zero, new Vector3(2, 1, 6), Mass) { PercentageLoad = 1.0 } },
                WheelDefinitions = new[] { Wheel(0, -2, false), Wheel(-1.5f, 1, true), Wheel(1.5f, 1, true) }
            };
            IAircraftPhysics aircraft = engine.CreateAircraft();
            aircraft.Create(null, 0, 0, configuration);
            // Wheels hang 0.5 + 0.3 + 0.3 m below the body's centre.
            aircraft.ResetPositionAngleAndVelocity(new Vector3(0, 1.1f, 0));
            return (engine, aircraft);
        }

        static WheelDefinition Wheel(float x, float z, bool braked)
        {
            return new WheelDefinition { LinkedObjectAxis = new Vector3(x, -0.5f, z), SuspensionTravel = 0.3f, Radius = 0.3f, Friction = 0.8f, IsAffectedByBrakes = braked, SteeringNodes = new string[0] };
        }

        static void Run(BEPUPhysicsEngine engine, IAircraftPhysics aircraft, float seconds)
        {
            for (int i = 0; i < seconds / Dt; i++)
            {
                Vector3 weight = new Vector3(0, -Mass * G * Dt, 0), centre = Vector3.Zero;
                Vector3 thrust = new Vector3(0, 0, -Thrust * Dt), nose = new Vector3(0, 0, -2);
                aircraft.AddLocalForceAtLocalPosition(ref weight, ref centre);
                aircraft.AddLocalForceAtLocalPosition(ref thrust, ref nose);
                aircraft.Update(Dt);
                engine.Update(Dt);
            }
        }

        static float GroundSpeed(IAircraftPhysics aircraft)
        {
            return new Vector2(aircraft.LinearVelocity.X, aircraft.LinearVelocity.Z).Length();
        }

        [Fact]
        public void FullThrottleGainsGroundSpeed()
        {
            (BEPUPhysicsEngine engine, IAircraftPhysics aircraft) = OnRunway();
            Run(engine, aircraft, 5f);
            // a = T/m - 0.02 g = 2.943 - 0.196 = 2.747 m/s², so 13.7 m/s after 5 s, forward (-Z).
            Assert.InRange(GroundSpeed(aircraft), 13.4f, 14.1f);
            Assert.True(aircraft.LinearVelocity.Z < 0);
            Assert.True(aircraft.IsOnGround);
        }

        [Fact]
        public void BrakesHoldAgainstFullThrottle()
        {
            (BEPUPhysicsEngine engine, IAircraftPhysics aircraft) = OnRunway();
            aircraft.ApplyBrakes(true);
            Run(engine, aircraft, 5f);
            // Braked main wheels hold 2 x 0.8 x mg/3 = 0.53 mg against 0.3 mg of thrust.
            Assert.True(GroundSpeed(aircraft) < 0.01f);
            Assert.True(aircraft.Transform.Translation.Z > -0.05f);
        }
    }
}
