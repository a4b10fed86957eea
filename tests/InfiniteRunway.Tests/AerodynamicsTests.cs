using System;
using System.Collections.Generic;
using System.Linq;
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
    /// The user aircraft as the program makes it (see AircraftTests), now with wings. Every lift
    /// table holds C_L = 0.1 per degree of angle of attack, held at 1.5 beyond 15 degrees; a
    /// table at a flap deflection of d degrees adds 0.04 d. A wing side of span 5 m and chord 1.6 m
    /// (8 m²) sits at the centre of gravity; the tail sides, span 1.5 m and chord 1 m, sit 5 m
    /// behind it and carry the elevator, whose tables run from -30 to 30 degrees.
    /// </summary>
    [Collection("Aircraft")]
    public class AerodynamicsTests
    {
        // These aircraft fly in still air, whatever wind the game's flights in other tests left in its atmosphere.
        public AerodynamicsTests()
        {
            if (SimInterface.Instance?.Atmosphere != null)
                SimInterface.Instance.Atmosphere.Wind = Vector3.Zero;
        }

        const float Dt = 1f / 60f;

        static PartLiftParameters Table(float deflection)
        {
            float[] angles = Enumerable.Range(-90, 181).Select(a => (float)a).ToArray();
            return new PartLiftParameters
            {
                FlapDeflection = deflection,
                X = angles,
                Y = angles.Select(a => 0.1f * Math.Clamp(a, -15, 15) + 0.04f * deflection).ToArray()
            };
        }

        static WingDefinition Side(bool left, Vector3 position, double span, double chord, double incidence, eSections surface, params float[] deflections)
        {
            List<PartLiftParameters> tables = deflections.Select(Table).ToList();
            return new WingDefinition
            {
                LocalPositionInMeters = position,
                IsLeftSide = left,
                Span = span,
                Area = span * chord,
                XRotationAngle = incidence,
                DragCoeficient = 0.01,
                WingPartDefinitions = new[]
                {
                    new WingPartDefinition
                    {
                        Start = 0, End = 1, InnerSectionCount = 2, Chord = chord, LiftMultiplier = 1, ControlSurface = surface,
                        RootLiftParametersTable = tables, TipLiftParametersTable = tables
                    }
                }
            };
        }

        static WheelDefinition Wheel(float x, float z, bool braked)
        {
            return new WheelDefinition { LinkedObjectAxis = new Vector3(x, -0.5f, z), SuspensionTravel = 0.3f, Radius = 0.3f, Friction = 0.8f, IsAffectedByBrakes = braked, SteeringNodes = new string[0] };
        }

        /// <summary>
        /// A jet of 400 kg static thrust, idling at N1 0.2.
        /// </summary>
        static EngineDefinition Jet => new EngineDefinition
        {
            EngineTypeName = "GenericTurbineEngine",
            Position = new Vector3(0, 0, -2),
            MaxThrust = 400,
            N1ByThrottle = new TableInterpolator(new double[] { 0, 1 }, new double[] { 0.2, 1 }),
            N2ByN1 = new TableInterpolator(new double[] { 0, 1 }, new double[] { 0, 1 }),
            RPMByN1 = new TableInterpolator(new double[] { 0, 1 }, new double[] { 0, 10000 }),
        };

        /// <summary>
        /// A 1000 kg aircraft with the engine and wings given, an elevator of 30 degrees and flaps
        /// of 20, placed at the altitude (m) moving along its nose at the speed (m/s).
        /// </summary>
        static (BEPUPhysicsEngine, UserAircraft) Aircraft(float altitude, float speed, EngineDefinition engineDefinition, params WingDefinition[] wings)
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
                WingDefinitions = wings,
                ControlSurfacesDefinitions = new[]
                {
                    new ControlSurfaceDefinition { ControlSurfaceType = ControlSurfaceType.Elevator, MaxDeflection = 30 },
                    new ControlSurfaceDefinition { ControlSurfaceType = ControlSurfaceType.Flaps, MaxDeflection = 20 }
                },
                EngineDefinitions = new[] { engineDefinition }
            };
            UserAircraft aircraft = new UserAircraft { AircraftPhysics = engine.CreateAircraft() };
            aircraft.Initialize(new AircraftDataModel { Configuration = configuration }, Guid.Empty, TextureQuality.Low, false);
            aircraft.SetAircraftPosition(new Coordinate(0, 0), altitude, 0, speed, 0);
            return (engine, aircraft);
        }

        /// <summary>
        /// Density of the standard atmosphere at an altitude in metres.
        /// </summary>
        static double Density(double altitude)
        {
            double temperature = 288.15 - 0.0065 * altitude;
            return 101325 * Math.Pow(temperature / 288.15, 5.2559) / (287.053 * temperature);
        }

        [Fact]
        public void SectionLiftIsHalfRhoVSquaredSCL()
        {
            // At 1000 m and 50 m/s a wing side set at 4 degrees meets the air at 4 degrees:
            // C_L = 0.4, L = 1/2 x 1.1117 x 50² x 8 x 0.4 = 4447 N.
            (_, UserAircraft aircraft) = Aircraft(1000, 50, Jet, Side(false, Vector3.Zero, 5, 1.6, 4, eSections.None, 0));
            aircraft.Update(Dt);
            double expected = 0.5 * Density(1000) * 50 * 50 * 8 * 0.4;
            Assert.InRange(aircraft.Wings[0].TotalLift, expected * 0.995, expected * 1.005);
        }

        [Fact]
        public void FlapsLiftByTheirDeflection()
        {
            // Half flap on a 20 degree flap is 10 degrees, between its 0 and 20 degree tables:
            // at no incidence C_L = 0.4, the same lift as the wing above at 4 degrees.
            (_, UserAircraft aircraft) = Aircraft(1000, 50, Jet, Side(false, Vector3.Zero, 5, 1.6, 0, eSections.LeftFlap, 0, 20));
            aircraft.FlightCommands.FlapsAmount = 0.5f;
            aircraft.ControlSurfaceManager.GetControlSurface(eSections.LeftFlap).SetAileronAngleImmediate(0.5f);
            aircraft.Update(Dt);
            double expected = 0.5 * Density(1000) * 50 * 50 * 8 * 0.4;
            Assert.InRange(aircraft.Wings[0].TotalLift, expected * 0.995, expected * 1.005);
        }

        [Fact]
        public void PullingTheElevatorPastRotationSpeedLiftsOff()
        {
            (BEPUPhysicsEngine engine, UserAircraft aircraft) = Aircraft(1.1f, 0, Jet,
                Side(false, Vector3.Zero, 5, 1.6, 0, eSections.None, 0), Side(true, Vector3.Zero, 5, 1.6, 0, eSections.None, 0),
                Side(false, new Vector3(0, 0, 5), 1.5, 1, 0, eSections.Elevator, -30, 0, 30), Side(true, new Vector3(0, 0, 5), 1.5, 1, 0, eSections.Elevator, -30, 0, 30));
            CommandsManager commands = new CommandsManager();
            commands.Initialize();
            commands.AutoStart.Execute();
            for (int i = 0; i < 20; i++)
                commands.ThrottleUpCommand.Execute();

            // Level on its wheels the wing meets the air at 0 degrees and lifts nothing: the
            // aircraft rolls on past a rotation speed of 25 m/s.
            while (aircraft.State.GroundSpeed < 25)
            {
                aircraft.Update(Dt);
                engine.Update(Dt);
            }
            Assert.True(aircraft.State.IsOnGround);
            Assert.Equal(0, aircraft.State.VerticalSpeed, 2);
            Assert.Equal(0, aircraft.State.Pitch, 1);

            // Pulled back, the elevator's trailing edge rises to -30 degrees (C_L -1.2 at the
            // tail) and the nose comes up towards where the tail meets the air at 12 degrees; the
            // wing at 12 degrees (C_L 1.2) carries the weight, 1/2 x 1.225 x v² x 16 x 1.2 = 9810 N,
            // from v = 28.9 m/s on, which the aircraft reaches within the four seconds.
            aircraft.FlightCommands.PitchAxis.Override = true;
            aircraft.FlightCommands.PitchAxis.OverrideValue = 1000;
            for (int i = 0; i < 4 / Dt; i++)
            {
                aircraft.Update(Dt);
                engine.Update(Dt);
            }
            Assert.False(aircraft.State.IsOnGround);
            Assert.True(aircraft.State.VerticalSpeed > 0);
            Assert.True(aircraft.State.Pitch > 5);
        }

        [Fact]
        public void PropellerPullsWithItsPowerOverTheAirspeed()
        {
            // A 160 hp piston engine whose propeller pulls 300 kg standing still, at full
            // throttle: 2943 N at rest, and at 50 m/s the power over the airspeed,
            // 160 x 745.7 / 50 = 2386 N.
            foreach ((float speed, float thrust) in new[] { (0f, 2943f), (50f, 2386f) })
            {
                (_, UserAircraft aircraft) = Aircraft(1000, speed, new EngineDefinition
                {
                    EngineTypeName = "PistonEngine",
                    MaxThrust = 300,
                    MaximumHorsepower = 160,
                    N1ByThrottle = new TableInterpolator(new double[] { 0, 1 }, new double[] { 0.1, 1 }),
                });
                Assert.IsType<PistonEngine>(aircraft.Systems.Engines[0]);
                aircraft.Systems.AutoStart(true);
                aircraft.FlightCommands.ThrottleAxis.OverrideValue = -1000;
                aircraft.Update(Dt);
                Assert.InRange(aircraft.Systems.Engines[0].Forces[0].Value.Length(), thrust - 2, thrust + 2);
            }
        }
    }
}
