/*
 * Builds small graphs of AStarNodes linked in both directions and checks the routes PathFinder
 * finds. Route turns a path into node names. Each test calls FindPath with start, goal, 1, 3 and a
 * flag. The flag decides whether runway edges may be used, and edges of size 2 are skipped while
 * size 4 passes with the 3 argument. A goal that cannot be reached gives a ClosestApproach path.
 */
using System.Linq;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Xunit;

namespace InfiniteRunway.Tests
{
    public class TaxiRouteTests
    {
        // A (0, 0) - B (0, 0.001) - C (0, 0.002) along the equator, about 111 m a leg; the detour
        // A - D (0.001 N, 0.001 E) - C is about 157 m a leg. E (0, 0.003) is linked to nothing.
        static AStarNode Node(string name, double lat, double lon)
        {
            // Coordinate takes longitude first, then latitude.
            return new AStarNode(new Coordinate(lon, lat), name, null);
        }

        static void Link(AStarNode a, AStarNode b, float size, bool runway = false)
        {
            // Each direction gets its own edge, named after its endpoints, e.g. "AB" and "BA".
            a.Connect(b, 1, size, a.Name + b.Name, runway);
            b.Connect(a, 1, size, b.Name + a.Name, runway);
        }

        static string Route(AStarPath path)
        {
            // Each edge's start name is followed by the last edge's end. A-B then B-C gives "A",
            // "B" plus "C", i.e. "ABC".
            return string.Concat(path.Edges.Select(e => e.Start.Name)) + path.Edges.Last().End.Name;
        }

        [Fact]
        public void TheShortestRouteAvoidsRunwaysAndTooNarrowTaxiways()
        {
            AStarNode a = Node("A", 0, 0), b = Node("B", 0, 0.001), c = Node("C", 0, 0.002), d = Node("D", 0.001, 0.001);
            Link(a, b, 4);
            Link(b, c, 4);
            Link(a, d, 4);
            Link(d, c, 4);

            AStarPath path = new PathFinder().FindPath(a, c, 1, 3, false);
            Assert.Equal("ABC", Route(path));
            Assert.Equal(PathType.Complete, path.Type);
            // Two legs of about 111 m give about 222 m.
            Assert.InRange(path.Distance, 220, 225);

            // B - C as a runway, or too narrow for category 3: the route goes round by D.
            AStarNode a2 = Node("A", 0, 0), b2 = Node("B", 0, 0.001), c2 = Node("C", 0, 0.002), d2 = Node("D", 0.001, 0.001);
            Link(a2, b2, 4);
            Link(b2, c2, 4, runway: true);
            Link(a2, d2, 4);
            Link(d2, c2, 4);
            // With the runway B-C excluded, the only route left is the roughly 314 m detour
            // through D.
            Assert.Equal("ADC", Route(new PathFinder().FindPath(a2, c2, 1, 3, false)));
            // With the flag true the runway is allowed, and the 222 m route through B wins again.
            Assert.Equal("ABC", Route(new PathFinder().FindPath(a2, c2, 1, 3, true)));

            AStarNode a3 = Node("A", 0, 0), b3 = Node("B", 0, 0.001), c3 = Node("C", 0, 0.002), d3 = Node("D", 0.001, 0.001);
            Link(a3, b3, 4);
            Link(b3, c3, 2);
            Link(a3, d3, 4);
            Link(d3, c3, 4);
            // B-C has size 2, below the 3 passed in, so the detour through D is taken.
            Assert.Equal("ADC", Route(new PathFinder().FindPath(a3, c3, 1, 3, false)));
        }

        [Fact]
        public void AnUnreachableGoalGivesTheRouteToTheNearestReachedNode()
        {
            AStarNode a = Node("A", 0, 0), b = Node("B", 0, 0.001), c = Node("C", 0, 0.002), e = Node("E", 0, 0.003);
            Link(a, b, 4);
            Link(b, c, 4);

            AStarPath path = new PathFinder().FindPath(a, e, 1, 3, false);
            // E has no links, so the route ends at C, the reached node nearest E, about 111 m
            // away.
            Assert.Equal("ABC", Route(path));
            Assert.Equal(PathType.ClosestApproach, path.Type);
        }
    }
}
