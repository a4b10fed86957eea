using System;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Core;
using Alvatec.Physics;
using Alvatec.Physics.BEPU;
using BEPUphysics.Collidables;
using Microsoft.Xna.Framework;
using Xunit;

namespace InfiniteRunway.Tests
{
    /// <summary>
    /// The user aircraft as the program makes it: its body from the physics engine, then
    /// Initialize from the data model, placed on a runway at the physics origin heading north, its
    /// engine started; the throttle and brakes are worked through the commands the keys and the
    /// HUD run. Each frame the aircraft updates, then the physics engine steps. A 1000 kg aircraft on three wheels (braked main
    /// wheels, friction 0.8) has one jet of 300 kg static thrust: N1 = 0.2 at idle and 1 at full
    /// throttle, thrust = 300 kg x N1^2.5.
    /// </summary>
    [Collection("Aircraft")]
    public class AircraftTests
    {
        // These aircraft fly in still air, whatever wind the game's flights in other tests left in its atmosphere.
        public AircraftTests()
        {
            if (SimInterface.Instance?.Atmosphere != null)
                SimInterface.Instance.Atmosphere.Wind = Vector3.Zero;
        }

        const float Dt = 1f / 60f;

        static (BEPUPhysicsEngine, UserAircraft, CommandsManager) OnRunway(double fuselageDrag = 0)
        {
            BEPUPhysicsEngine engine = new BEPUPhysicsEngine { TimeStep = Dt };
            engine.Initialize();
            engine.Space.Add(new StaticMesh(
                new[] { new Vector3(-30, 0, -2000), new Vector3(30, 0, -2000), new Vector3(30, 0, 100), new Vector3(-30, 0, 100) },
                new[] { 0, 1, 2, 0, 2, 3 }));
            AircraftConfiguration configuration = new AircraftConfiguration
            {
                WeightPointDefinitions = new[] { new WeightPointDefinition(Vector3.Zero, new Vector3(2, 1, 6), 1000) },
                WheelDefinitions = new[] { Wheel(0, -2, false), Wheel(-1.5f, 1, true), Wheel(1.5f, 1, true) },
                FuselageDragCoeficient = fuselageDrag,
                EngineDefinitions = new[]
                {
                    new EngineDefinition
                    {
                        EngineTypeName = "GenericTurbineEngine",
                        Position = new Vector3(0, 0, -2),
                        MaxThrust = 300,
                        N1ByThrottle = new TableInterpolator(new double[] { 0, 1 }, new double[] { 0.2, 1 }),
                        N2ByN1 = new TableInterpolator(new double[] { 0, 1 }, new double[] { 0, 1 }),
                        RPMByN1 = new TableInterpolator(new double[] { 0, 1 }, new double[] { 0, 10000 }),
                    }
                }
            };
            UserAircraft aircraft = new UserAircraft { AircraftPhysics = engine.CreateAircraft() };
            aircraft.Initialize(new AircraftDataModel { Configuration = configuration }, Guid.Empty, TextureQuality.Low, false);
            // Wheels hang 0.5 + 0.3 + 0.3 m below the body's centre.
            aircraft.SetAircraftPosition(new Coordinate(0, 0), 1.1f, 0, 0, 0);
            CommandsManager commands = new CommandsManager();
            commands.Initialize();
            commands.AutoStart.Execute();
            // From idle to full throttle: twenty presses of a twentieth each.
            for (int i = 0; i < 20; i++)
                commands.ThrottleUpCommand.Execute();
            return (engine, aircraft, commands);
        }

        internal static WheelDefinition Wheel(float x, float z, bool braked)
        {
            return new WheelDefinition { LinkedObjectAxis = new Vector3(x, -0.5f, z), SuspensionTravel = 0.3f, Radius = 0.3f, Friction = 0.8f, IsAffectedByBrakes = braked, SteeringNodes = new string[0] };
        }

        internal static void Run(BEPUPhysicsEngine engine, UserAircraft aircraft, float seconds)
        {
            for (int i = 0; i < seconds / Dt; i++)
            {
                aircraft.Update(Dt);
                engine.Update(Dt);
            }
        }

        [Fact]
        public void FullThrottleGainsGroundSpeed()
        {
            (BEPUPhysicsEngine engine, UserAircraft aircraft, CommandsManager commands) = OnRunway();
            Run(engine, aircraft, 10f);
            // N1 closes 2.5% of its gap a frame, N1 = 1 - 0.8 e^(-1.52 t); spooling up costs
            // D = integral of (1 - N1^2.5) dt = 0.96 s of full thrust. With rolling friction 0.02 g:
            // v = 2.943 (10 - 0.96) - 0.196 x 10 = 24.6 m/s.
            Assert.InRange(aircraft.State.GroundSpeed, 24.1f, 25.2f);
            Assert.True(aircraft.State.IsOnGround);
            // Northwards along the nose: from the equator to north latitudes.
            Assert.True(aircraft.State.Location.Latitude > 0);
            Assert.InRange(aircraft.State.LocalGroundSpeedKts, aircraft.State.GroundSpeedKts - 0.5f, aircraft.State.GroundSpeedKts + 0.5f);
        }

        [Fact]
        public void BrakesHoldAgainstFullThrottle()
        {
            (BEPUPhysicsEngine engine, UserAircraft aircraft, CommandsManager commands) = OnRunway();
            commands.BrakesCommand.Execute();
            Run(engine, aircraft, 5f);
            // Braked main wheels hold 2 x 0.8 x mg/3 = 0.53 mg against 0.3 mg of thrust.
            Assert.True(aircraft.State.GroundSpeed < 0.01f);
            Assert.True(Math.Abs(aircraft.State.Position.Z) < 0.05f);
        }

        [Fact]
        public void FuselageDragLimitsTheSpeed()
        {
            // Thrust less rolling friction, 2943 - 196 = 2747 N, equals 1/2 rho v^2 C at
            // v = 20 m/s for C = 2747 / (0.5 x 1.225 x 400) = 11.21 (sea level, rho = 1.225).
            (BEPUPhysicsEngine engine, UserAircraft aircraft, CommandsManager commands) = OnRunway(11.21);
            Run(engine, aircraft, 30f);
            Assert.InRange(aircraft.State.GroundSpeed, 19.8f, 20.2f);
        }
    }
}
