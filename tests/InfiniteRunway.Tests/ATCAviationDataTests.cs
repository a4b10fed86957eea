/*
 * Tests, on the running game shared by the "Game" collection, how an aircraft's approach request
 * is built from the ATC manager's NearestAirports; the test plants those airports and a flight
 * strip on shared state and removes both at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.Core;
using Xunit;

namespace InfiniteRunway.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another and hands in its shared GameStart;
    /// the test itself uses only the InfiniteRunwayCore singleton.
    /// </summary>
    [Collection("Game")]
    public class ATCAviationDataTests
    {
        readonly GameStart start;

        public ATCAviationDataTests(GameStart start)
        {
            this.start = start;
        }

        // The game's ATC reads the airports around the aircraft that the airport manager keeps: the
        // pilot's approach request offers their runway ends, ILS where the end has a localizer.
        [Fact]
        public void ThePilotsApproachRequestOffersTheRunwaysOfTheAirportsAroundTheAircraft()
        {
            var atc = InfiniteRunwayCore.Instance.ATCManager;
            var runway = new RunwayDefinition { RunwayEnds = new[] { new RunwayEndDefinition { Identifier = "10R", Heading = 100 }, new RunwayEndDefinition { Identifier = "28L", Heading = 280, Localizer = new Localizer() } } };
            atc.NearestAirports = new List<AirportDefinition> { new AirportDefinition { ICAO = "KSFO", CapitalizedName = "San Francisco", Location = new Coordinate(-122.4, 37.6), Runways = new List<RunwayDefinition> { runway } } };
            // The aircraft is at 37.6 N, 0.2° east of the airport: 0.2 × 111.3 km × cos 37.6° ≈
            // 17.6 km away.
            var plane = new AirplaneEntity { ID = Guid.NewGuid(), Name = "N123AB", Type = ATCEntityType.Aircraft, Location = new Coordinate(-122.2, 37.6) };
            var approach = new ApproachEntity { ID = Guid.NewGuid(), Name = "NorCal Approach" };
            ATCFlightStripsManager.CreateFlightStrip(plane.ID);

            var request = plane.GetCurrentMessages(approach).OfType<AircraftApproachRequestEx2>().Single();

            var airport = Assert.Single(request.MessageOptions);
            Assert.Equal("KSFO", airport.Code);
            Assert.Equal(new[] { "Visual", "GPS" }, airport.Children.Single(x => x.ShortcutText == "10R").Children.Select(x => x.Label));
            Assert.Equal(new[] { "Visual", "ILS", "GPS" }, airport.Children.Single(x => x.ShortcutText == "28L").Children.Select(x => x.Label));
            // The singleton's airports and the strip are reset so that later tests in the
            // collection start without them.
            atc.NearestAirports = null;
            ATCFlightStripsManager.DeleteFlightStrip(plane.ID);
        }
    }
}
