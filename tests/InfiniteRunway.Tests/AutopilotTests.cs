using System;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Core;
using Alvatec.Physics;
using Alvatec.Physics.BEPU;
using Microsoft.Xna.Framework;
using Xunit;

namespace InfiniteRunway.Tests
{
    /// <summary>
    /// The user aircraft as the program makes it, at 1000 m and 50 m/s along its nose, flying a
    /// flight plan of one waypoint (the autopilot disengages without one); its autopilot runs in
    /// the aircraft's frame and changes the flight commands.
    /// </summary>
    [Collection("Game")]
    public class AutopilotTests
    {
        const float Dt = 1f / 60f;

        static UserAircraft Aircraft()
        {
            BEPUPhysicsEngine engine = new BEPUPhysicsEngine { TimeStep = Dt };
            engine.Initialize();
            AircraftConfiguration configuration = new AircraftConfiguration
            {
                WeightPointDefinitions = new[] { new WeightPointDefinition(Vector3.Zero, new Vector3(2, 1, 6), 1000) },
                WheelDefinitions = new WheelDefinition[0],
                EngineDefinitions = new EngineDefinition[0]
            };
            UserAircraft aircraft = new UserAircraft { AircraftPhysics = engine.CreateAircraft() };
            aircraft.Initialize(new AircraftDataModel { Configuration = configuration }, Guid.Empty, TextureQuality.Low, false);
            aircraft.SetAircraftPosition(new Coordinate(0, 0), 1000, 0, 50, 0);
            // Speed is held by the throttle, not by the pitch.
            aircraft.Systems.Autopilot.EnableAirspeedClimb = false;
            aircraft.Systems.Autopilot.SpeedHoldMode = SpeedHoldMode.ByThrottle;
            return aircraft;
        }

        static void WithFlightPlan(Action flight)
        {
            Situation situation = InfiniteRunwayCore.Instance.RunSituation;
            FlightPlan plan = situation.FlightPlan;
            situation.FlightPlan = new FlightPlan { Waypoints = { new Waypoint() } };
            try
            {
                flight();
            }
            finally
            {
                situation.FlightPlan = plan;
            }
        }

        [Fact]
        public void AltitudeHoldBelowTheAircraftPitchesTheNoseDown()
        {
            WithFlightPlan(() =>
            {
                UserAircraft aircraft = Aircraft();
                // Level flight: the body feels 1 g up, which sets the altitude hold's gain.
                aircraft.State.Acceleration = new Vector3(0, 9.81f, 0);
                Autopilot autopilot = aircraft.Systems.Autopilot;
                autopilot.TargetAltitude = 500;
                autopilot.EnableAltitude = true;
                autopilot.EnableClimbRate = true;
                autopilot.Activate();
                aircraft.Update(Dt);
                // 500 m below, the altitude hold asks for a negative climb rate, which the climb
                // rate hold, level now, flies with the nose down.
                Assert.True(autopilot.Enabled);
                Assert.True(aircraft.FlightCommands.Pitch < 0);
            });
        }

        [Fact]
        public void SpeedHoldBelowTheTargetOpensTheThrottle()
        {
            WithFlightPlan(() =>
            {
                UserAircraft aircraft = Aircraft();
                Autopilot autopilot = aircraft.Systems.Autopilot;
                autopilot.SpeedHoldMode = SpeedHoldMode.BySpeed;
                // 50 m/s is 97 kt: 150 kt is faster than the aircraft flies.
                autopilot.TargetSpeed = 150;
                autopilot.EnableSpeed = true;
                autopilot.Activate();
                aircraft.Update(Dt);
                Assert.True(autopilot.Enabled);
                // Already the proportional part, 0.025 per knot of the 53 kt short, asks for full
                // throttle.
                Assert.True(aircraft.FlightCommands.Thrust >= 1);
            });
        }

        [Fact]
        public void HeadingHoldBanksTowardsTheTargetHeading()
        {
            WithFlightPlan(() =>
            {
                UserAircraft aircraft = Aircraft();
                aircraft.Update(Dt);
                Autopilot autopilot = aircraft.Systems.Autopilot;
                autopilot.TargetHeading = aircraft.State.Heading + 30;
                autopilot.EnableHeading = true;
                autopilot.Activate();
                aircraft.Update(Dt);
                // 30 degrees to the right: the roll command is to the right.
                Assert.True(autopilot.Enabled);
                Assert.True(aircraft.FlightCommands.Roll > 0);

                // Without a flight plan the autopilot disengages and leaves the controls alone.
                InfiniteRunwayCore.Instance.RunSituation.FlightPlan = new FlightPlan();
                aircraft.Update(Dt);
                Assert.False(autopilot.Enabled);
                Assert.Equal(0, aircraft.FlightCommands.Roll);
            });
        }
    }
}
