using System;
using System.Linq;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The world map the menu's location button opens: the map with the airport search over it
    /// and a back button. A search result is flown to; a start location picked on the map becomes
    /// the current situation's start location.
    /// </summary>
    public class WorldMapPage : PageBase
    {
        private MapControl mapControl;
        private ItemSearchControl searchControl;

        /// <summary>
        /// The start location picked last, handed on to the current situation.
        /// </summary>
        public SituationStartLocation StartLocation { get; private set; }

        public WorldMapPage()
        {
            InitializeResizeGrid();

            mapControl = new MapControl { Name = "worldMapControl" };
            mapControl.SelectedItemChanged += MapControl_SelectedItemChanged;
            resizeGrid.AddChild(mapControl);

            searchControl = new ItemSearchControl { Name = "itemSearchControl" };
            searchControl.Bounds = new Rectangle(0, 0, UIUtils.ScaleForCurrentDPI(360), UIUtils.ScaleForCurrentDPI(420));
            searchControl.HorizontalAlignment = HorizontalAlignment.Right;
            searchControl.VerticalAlignment = VerticalAlignment.Top;
            searchControl.Margin = new Margin(UIUtils.ScaleForCurrentDPI(10));
            searchControl.SelectionChanged += SearchControl_SelectionChanged;
            resizeGrid.AddChild(searchControl);

            var backButton = new OverlayButton { Name = "BackButton", Text = "Back", ShowBackground = true };
            backButton.Bounds = new Rectangle(0, 0, UIUtils.ScaleForCurrentDPI(100), UIUtils.ScaleForCurrentDPI(44));
            backButton.HorizontalAlignment = HorizontalAlignment.Left;
            backButton.VerticalAlignment = VerticalAlignment.Top;
            backButton.Margin = new Margin(UIUtils.ScaleForCurrentDPI(10));
            resizeGrid.AddChild(backButton);
        }

        /// <summary>
        /// The search hands its selected waypoint as the sender; the map flies low enough over it
        /// to show its start locations.
        /// </summary>
        private void SearchControl_SelectionChanged(object sender, EventArgs e)
        {
            var waypoint = sender as IWaypoint;
            if (waypoint != null)
            {
                mapControl.ShowWaypoint(waypoint, MapControl.START_LOCATIONS_VISIBLE_ALTITUDE / 2);
            }
        }

        /// <summary>
        /// A parking spot starts there; a runway end starts on its threshold, or on its final
        /// approach point; an airport (tapped or searched) starts on its first runway's low end.
        /// </summary>
        private void MapControl_SelectedItemChanged(object sender, EventArgs e)
        {
            var airport = mapControl.SelectedItem as AirportDefinition;
            if (airport != null && airport.Runways.Count > 0)
            {
                mapControl.SelectedItem = new MapControl.StartLocation { Airport = airport, StartLoc = airport.Runways[0].LowEnd };
                return;
            }
            if (!(mapControl.SelectedItem is MapControl.StartLocation))
            {
                return;
            }
            var selected = (MapControl.StartLocation)mapControl.SelectedItem;
            var parking = selected.StartLoc as Alvatec.InfiniteRunway.StartLocation;
            var runwayEnd = selected.StartLoc as RunwayEndDefinition;

            StartLocation = new SituationStartLocation
            {
                AirportDefinition = selected.Airport,
                AirportIdentifier = selected.Airport.ICAO,
                IsParking = parking != null,
                IsFinalApproach = selected.IsFinalApproach
            };
            if (parking != null)
            {
                StartLocation.Name = parking.Name;
                StartLocation.Location = parking.Location;
            }
            else
            {
                StartLocation.Name = runwayEnd.Identifier;
                StartLocation.Location = selected.IsFinalApproach ? Runway.ProjectFinalApproach(runwayEnd, Runway.UIApproachDistanceMeters) : runwayEnd.Location;
                StartLocation.RunwayDefinition = selected.Airport.Runways.First(runway => runway.RunwayEnds.Contains(runwayEnd));
                StartLocation.RunwayEnd = StartLocation.RunwayDefinition.HighEnd == runwayEnd ? RunwayEnd.High : RunwayEnd.Low;
            }

            if (InfiniteRunwayCore.Instance != null && InfiniteRunwayCore.Instance.CurrentSituation != null)
            {
                InfiniteRunwayCore.Instance.CurrentSituation.StartLocation = StartLocation;
            }
        }
    }
}
