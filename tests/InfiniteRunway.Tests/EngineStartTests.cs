using System;
using System.Threading;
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
    /// An aircraft whose configuration names the advanced jet, on a runway, started through the
    /// start command. Its N1 is 0.2 at idle, N2 twice N1; it burns 360 kg/h at 300 kg of thrust.
    /// </summary>
    [Collection("Aircraft")]
    public class EngineStartTests
    {
        const float Dt = 1f / 60f;

        [Fact]
        public void AdvancedJetStartsOnlyWithTheParkingBrakeSetIdlesAndBurnsFuelAndStops()
        {
            BEPUPhysicsEngine physics = new BEPUPhysicsEngine { TimeStep = Dt };
            physics.Initialize();
            physics.Space.Add(new StaticMesh(
                new[] { new Vector3(-30, 0, -100), new Vector3(30, 0, -100), new Vector3(30, 0, 100), new Vector3(-30, 0, 100) },
                new[] { 0, 1, 2, 0, 2, 3 }));
            AircraftConfiguration configuration = new AircraftConfiguration
            {
                WeightPointDefinitions = new[]
                {
                    new WeightPointDefinition(Vector3.Zero, new Vector3(2, 1, 6), 1000),
                    new WeightPointDefinition(Vector3.Zero, new Vector3(1, 1, 1), 100) { WeightPointType = WeightPointType.FuelTank, MaxMass = 200 }
                },
                WheelDefinitions = new[] { AircraftTests.Wheel(0, -2, false), AircraftTests.Wheel(-1.5f, 1, true), AircraftTests.Wheel(1.5f, 1, true) },
                EngineDefinitions = new[]
                {
                    new EngineDefinition
                    {
                        EngineTypeName = "GenericAdvancedJetEngine",
                        MaxThrust = 300,
                        MaxThrustFuelBurn = 360,
                        N1ByThrottle = new TableInterpolator(new double[] { 0, 1 }, new double[] { 0.2, 1 }),
                        N2ByN1 = new TableInterpolator(new double[] { 0, 1 }, new double[] { 0, 2 }),
                        RPMByN1 = new TableInterpolator(new double[] { 0, 1 }, new double[] { 0, 10000 }),
                    }
                }
            };
            UserAircraft aircraft = new UserAircraft { AircraftPhysics = physics.CreateAircraft() };
            aircraft.Initialize(new AircraftDataModel { Configuration = configuration }, Guid.Empty, TextureQuality.Low, false);
            aircraft.SetAircraftPosition(new Coordinate(0, 0), 1.1f, 0, 0, 0);
            CommandsManager commands = new CommandsManager();
            commands.Initialize();
            GenericAdvancedJetEngine jet = Assert.IsType<GenericAdvancedJetEngine>(aircraft.Systems.Engines[0]);
            AircraftTests.Run(physics, aircraft, 1);

            // On the ground the engine starts only with the parking brake set.
            commands.StartEngine.Execute();
            AircraftTests.Run(physics, aircraft, 1);
            Assert.Equal(EngineState.Stopped, jet.EngineState);

            commands.ParkingBrakesCommand.Execute();
            commands.StartEngine.Execute();
            Assert.Equal(EngineState.Starting, jet.EngineState);
            Assert.True(aircraft.Systems.StarterSystem.Engaged);
            double fuel = aircraft.Systems.FuelTanks[0].Remaining;
            // The start takes the definition's default 30 s to idle.
            AircraftTests.Run(physics, aircraft, 31);
            Assert.Equal(EngineState.Running, jet.EngineState);
            Assert.Equal(0.2f, jet.N1, 3);
            Assert.Equal(0.4f, jet.N2, 3);
            Assert.False(aircraft.Systems.StarterSystem.Engaged);
            // Idle thrust 300 x 0.2^2.5 = 5.37 kg burns 6.44 kg/h.
            Assert.True(jet.FuelFlow > 6.4f && jet.FuelFlow < 6.5f);
            Assert.True(aircraft.Systems.FuelTanks[0].Remaining < fuel);

            // Stopped on the ground at idle throttle, its spools are let go at once and it burns nothing.
            commands.StopEngine.Execute();
            AircraftTests.Run(physics, aircraft, 0.1f);
            Assert.Equal(EngineState.Stopped, jet.EngineState);
            Assert.Equal(0f, jet.FuelFlow);

            // A start stopped part-way runs down after its three-second grace (on the clock)
            // rather than going on to run.
            commands.StartEngine.Execute();
            AircraftTests.Run(physics, aircraft, 5);
            commands.StopEngine.Execute();
            Thread.Sleep(3100);
            AircraftTests.Run(physics, aircraft, 30);
            Assert.Equal(EngineState.Stopped, jet.EngineState);
        }
    }
}
