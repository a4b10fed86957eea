using System;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.Cloud;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("Game")]
    public class NotamTests
    {
        readonly GameStart start;

        public NotamTests(GameStart start)
        {
            this.start = start;
        }

        // The game keeps the session's NOTAMs; the ones at a place are those of the session whose
        // circle (radius in NM) holds it. 0.05 deg of latitude at 47 N is 5.56 km, 3.0 NM.
        [Fact]
        public void TheNotamsAtAPlaceAreThoseOfTheSessionWhoseCircleHoldsIt()
        {
            var notams = (NotamsManager)start.Game.Services.GetService(typeof(NotamsManager));
            var session = Guid.NewGuid();
            RenleLixCloudService.CurrentSession = new SessionInfo { Id = session.ToString() };
            notams.Notams = new[]
            {
                new Notam { Title = "wide", SessionId = session, Latitude = 47.05, Longitude = 8, Radius = 5 },
                new Notam { Title = "narrow", SessionId = session, Latitude = 47.05, Longitude = 8, Radius = 2 },
                new Notam { Title = "other session", SessionId = Guid.NewGuid(), Latitude = 47, Longitude = 8, Radius = 5 },
            };

            var found = notams.GetNotams(new Coordinate(8, 47));

            Assert.Equal("wide", Assert.Single(found).Title);
            RenleLixCloudService.CurrentSession = null;
            notams.Notams = null;
        }
    }
}
