using System;
using System.Threading;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Core;
using Alvatec.Physics;
using Microsoft.Xna.Framework;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("Game")]
    public class FlightStartTests
    {
        readonly GameStart start;

        public FlightStartTests(GameStart start)
        {
            this.start = start;
        }

        // A frame of the core as the game ticks it (the drawing stays on the game's thread).
        static void Frame(InfiniteRunwayCore core)
        {
            Thread.Sleep(16);
            core.BeginTick();
        }

        [Fact]
        public void AFlightMovesTheAircraftAndItsCameraFrameByFrameUntilItEnds()
        {
            var core = InfiniteRunwayCore.Instance;
            core.RunSituation.AircraftModel = GamePageTests.PlainAircraft();
            core.RunSituation.StartLocation = new SituationStartLocation { Location = new Coordinate(8.5, 47.5) };
            core.StartGame();
            // The aircraft is held until the ground under it has loaded, then falls onto it.
            Vector3 before = core.Aircraft.State.Position;
            for (int i = 0; i < 600 && core.Aircraft.State.Position == before; i++)
                Frame(core);
            Assert.Equal(GameState.Playing, core.GameState);
            Assert.NotEqual(before, core.Aircraft.State.Position);
            // The physics works about the start location.
            Assert.True(core.Aircraft.AircraftPhysics.Transform.Translation.Length() < 10);
            // The cockpit camera rides with the aircraft.
            Assert.Equal(core.Aircraft.TransformationD.Translation, core.CurrentCamera.Transform.Translation);
            Assert.Null(core.Exception);

            // Ending the flight takes the aircraft away; the menu frames run on without it.
            core.EndGame(null);
            Frame(core);
            Assert.Null(core.Aircraft);
            Assert.Null(core.CurrentCamera.TargetAircraft);
            Assert.Equal(GameState.MainMenu, core.GameState);
            Assert.Null(core.Exception);
        }
    }
}
