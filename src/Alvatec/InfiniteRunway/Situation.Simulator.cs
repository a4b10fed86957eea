using System.Collections.Generic;
using System.Linq;
using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway
{
    public enum PlaneIndex
    {
        User
    }

    /// <summary>
    /// The situation as the menus read it: the simulator it sets up, with the user's plane and
    /// flight plan. A situation set up in the menus is frozen (saved); live ones come from a server.
    /// </summary>
    public partial class Situation
    {
        public bool Frozen => !CloudService.LiveMode;

        /// <summary>
        /// The script a scripted situation runs; none for a free flight.
        /// </summary>
        public Alvatec.Scripting.Script Script { get; set; }

        /// <summary>
        /// Whether the flight loader's list has this situation picked.
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// The plane chosen, else the one saved by its ID, else the catalogue's first; with no
        /// aircraft installed, an empty one (no name).
        /// </summary>
        public AircraftDataModel CurrentPlane => AircraftModel ?? AircraftManager.GetAircraftByID(AircraftID) ?? AircraftManager.AircraftDataModels?.FirstOrDefault() ?? new AircraftDataModel();

        public Situation FlightSimulator => this;

        public Situation FlightPlanManager => this;

        public SituationParameters SituationParameters { get; } = new SituationParameters();

        /// <summary>
        /// The world is still loading.
        /// </summary>
        public bool Preloading => !InfiniteRunwayCore.Instance.InitializationComplete;

        /// <summary>
        /// The user's plan leaves from the start location: its airport, else the spot itself.
        /// </summary>
        public FlightPlan GetFlightPlan(PlaneIndex plane)
        {
            var plan = FlightPlan ?? new FlightPlan();
            plan.Departure = (IWaypoint)StartLocation?.AirportDefinition ?? StartLocation;
            return plan;
        }
    }

    public class SituationParameters
    {
        public int TourStop { get; set; }
    }

    /// <summary>
    /// A situation flown as a tour: from each stop a flight path, which starts at the stop's airport.
    /// </summary>
    public class TourSituation : Situation
    {
        public class FlightPathPoint
        {
            public string AirportICAO { get; set; }
        }

        public List<List<FlightPathPoint>> FlightPaths { get; } = new List<List<FlightPathPoint>>();

        public List<FlightPathPoint> GetFlightPath(int tourStop)
        {
            return FlightPaths[tourStop];
        }
    }
}
