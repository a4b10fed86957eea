/*
 * Connects the location page's map code to the running core. ApplicationManager reads the current
 * situation's airport frequencies through InfiniteRunwayCore.Instance on every access. Situation
 * uses the airport picked on the map and otherwise falls back to the start location's airport.
 * MapControl turns string keys into airport or ATC map items, caches them, and centres its camera
 * on coordinates. List rows raise ControlSelected when tapped, and the small partials and
 * extension members give further names to existing properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The services the location page reaches through the core, its UI manager and its map: the
    /// ATC facilities (the frequencies of the situation's airport), the user's ATC rating, images
    /// and sounds.
    /// </summary>
    public class ApplicationManager
    {
        public class AtcFacilities
        {
            /// <summary>
            /// Evaluated on every read, so it follows airport changes. It yields an empty sequence
            /// instead of null when there is no situation, no airport or no frequency list, so
            /// callers can enumerate without checks.
            /// </summary>
            public IEnumerable<Frequency> Facilitys => InfiniteRunwayCore.Instance.CurrentSituation?.CurrentAirport?.Frequencies ?? Enumerable.Empty<Frequency>();
        }

        public AtcFacilities AtcFacility { get; } = new AtcFacilities();

        public int CurrentAtcRating { get; set; }

        public UISound Sounds => ThemeManager.Shared.Sound;

        public Texture2D GetImage(string name)
        {
            return UIManager.GetImage(name);
        }
    }

    public partial class Frequency
    {
        /// <summary>
        /// FacilityName is the frequency's Name under a second name.
        /// </summary>
        public string FacilityName => Name;
        public int StaffedFacility { get; set; }
        public int RequiredRatings { get; set; }
    }

    public partial class Situation
    {
        private AirportDefinition currentAirport;

        /// <summary>
        /// The airport picked on the map, else the start location's.
        /// </summary>
        public AirportDefinition CurrentAirport
        {
            // A value set here takes priority; setting null falls back to the start location's
            // airport again.
            get { return currentAirport ?? StartLocation?.AirportDefinition; }
            set { currentAirport = value; }
        }
    }

    public class SearchReference
    {
        public SearchReferenceTypes ReferenceType { get; set; }
        public Coordinate Position { get; set; }
        public AirportDefinition Airport { get; set; }
    }

    public enum SearchReferenceTypes { Aircraft, ATC, Airport, Waypoint }

    public class MapItem
    {
        public Coordinate Position { get; set; }
    }

    public class AirportItem : MapItem
    {
        public AirportDefinition Airport { get; set; }
    }

    public class AircraftItem : MapItem
    {
    }

    public class MapDataItem
    {
        public Frequency Entry { get; set; }
    }

    public class ATCItem : MapItem
    {
        public AirportDefinition Airport { get; set; }
        public MapDataItem MapDataItem { get; set; }
    }

    public sealed partial class MapControl
    {
        public AirportDefinition CurrentAirport { get; set; }
        public ApplicationManager ApplicationManager { get; set; }
        public UserAircraft Aircraft { get; set; }
        public Situation Situation { get; set; }

        /// <summary>
        /// The map's state kept between visits of a page.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Write-only; assigning a position centres the camera on it immediately.
        /// </summary>
        public Coordinate MapPosition { set { CenterScreen(value); } }

        public void CenterScreen(Coordinate position)
        {
            // Projects the coordinate at zero height on the default ellipsoid into world space,
            // and the camera is then centred on that point.
            Geodesy.LatLonToWorld(Ellipsoid.Default, position.LatitudeRad, position.LongitudeRad, 0, out Vector3D world, out Vector3D normal);
            Camera.CenterToLocation(world, true);
        }

        public void SelectAirport(AirportDefinition airport)
        {
            // Selecting an airport shows it as a waypoint; SelectedItem is left unchanged.
            ShowWaypoint(airport);
        }

        public void SelectItem(MapItem item)
        {
            SelectedItem = item;
        }

        /// <summary>
        /// Items built by GetItemByKey, kept for the life of the control so that one key always
        /// returns the same instance.
        /// </summary>
        private readonly Dictionary<string, MapItem> itemsByKey = new Dictionary<string, MapItem>();

        /// <summary>
        /// The current airport (else the situation's) by its ID, or one of its frequencies by the
        /// frequency's ID; the same key gives the same item.
        /// </summary>
        public MapItem GetItemByKey(string key)
        {
            // A cached key is answered from the cache even if CurrentAirport has changed since; a
            // null key throws from the dictionary lookup.
            if (itemsByKey.TryGetValue(key, out MapItem item))
                return item;
            // The map's own airport comes first, then the situation's; with neither, every
            // uncached key gives null.
            var airport = CurrentAirport ?? InfiniteRunwayCore.Instance.CurrentSituation?.CurrentAirport;
            if (airport == null)
                return null;
            // Frequency IDs are checked before the airport ID, so a key matching a frequency
            // always gives an ATCItem placed at the airport's location.
            var frequency = airport.Frequencies?.FirstOrDefault(f => f.FrequencyID.ToString() == key);
            if (frequency != null)
                item = new ATCItem { Airport = airport, Position = airport.Location, MapDataItem = new MapDataItem { Entry = frequency } };
            else if (airport.ID.ToString() == key)
                item = new AirportItem { Airport = airport, Position = airport.Location };
            // Misses are not cached, so an unknown key is looked up again on every call.
            if (item != null)
                itemsByKey[key] = item;
            return item;
        }
    }

    public delegate void ControlSelectedDelegate(object sender, EventArgs e);

    /// <summary>
    /// A row of a list: selecting it (a tap) raises ControlSelected.
    /// </summary>
    public class ApplicationMenuItem : Grid
    {
        public event ControlSelectedDelegate ControlSelected;

        public Guid FrequencyID { get; }

        /// <summary>
        /// The tap handler sets IsSelected through this class's setter, so every release raises
        /// ControlSelected, even on a row that is already selected.
        /// </summary>
        public ApplicationMenuItem(Guid id)
        {
            FrequencyID = id;
            FingerReleased += (s, e) => IsSelected = true;
        }

        public List<UIControl> Controls => Children;

        /// <summary>
        /// Hides the base property with new, so code that sets IsSelected through a Grid or
        /// UIControl reference changes the state without raising ControlSelected; setting false
        /// never raises it.
        /// </summary>
        public new bool IsSelected
        {
            get { return base.IsSelected; }
            set
            {
                base.IsSelected = value;
                if (value)
                    ControlSelected?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public partial class ItemSearchControl
    {
        public object SelectedItem => airportList.SelectedItem;

        /// <summary>
        /// Heads the list with the search named.
        /// </summary>
        public void AppendSearch(string title)
        {
            // Replaces the title text; earlier titles are not kept.
            listTitleTextBlock.Text = title;
        }
    }

    public partial class ControlsListBox
    {
        public event ControlSelectedDelegate ControlSelected;

        public int ChildCount => Children.Count;
    }

    /// <summary>
    /// Children keep the bounds they are given.
    /// </summary>
    public class ManualLayout
    {
    }

    public partial class Grid
    {
        /// <summary>
        /// Builds the grid as the parameterless constructor does.
        /// </summary>
        public Grid(ManualLayout layout) : this()
        {
        }
    }

    public partial class UIManager
    {
        public bool IsMapDebug { get; set; }

        public ApplicationManager ApplicationManager => InfiniteRunwayCore.Instance.ApplicationManager;
    }

    public partial class UIControl
    {
        /// <summary>
        /// Another name for IsHitTestVisible.
        /// </summary>
        public bool IsProcessingInput { get { return IsHitTestVisible; } set { IsHitTestVisible = value; } }

        public float PercentHeight(float percent)
        {
            // percent runs 0 to 100 of the control's own height, e.g. height 200 and percent 25
            // give 50.
            return Bounds.Height * percent / 100;
        }

        /// <summary>
        /// Positions are taken from the control's own size, PercentWidth and PercentHeight, and are
        /// not offset by the bounds' X or Y.
        /// </summary>
        public float PercentPositionX(float percent) { return PercentWidth(percent); }
        public float PercentPositionY(float percent) { return PercentHeight(percent); }
    }

    public partial class TextBlock
    {
        public HorizontalAlignment HorizontalTextAlign { set { TextAlignment = value; } }
        public VerticalAlignment VerticalTextAlign { set { VerticalTextAlignment = value; } }
    }

    public static class LocationPageExtensions
    {
        extension(AirportDefinition airport)
        {
            // ID is the airport's uint Id; GetItemByKey compares its string form with the key.
            public uint ID => airport.Id;
        }

        extension(UserAircraft aircraft)
        {
            // The aircraft's position is its state's location at the time of reading.
            public Coordinate Position => aircraft.State.Location;
        }

        extension(UIControl control)
        {
            /// <summary>
            /// The side of its panel the control keeps to.
            /// </summary>
            public Dock Alignment { set { control.HorizontalAlignment = value == Dock.Right ? HorizontalAlignment.Right : HorizontalAlignment.Left; } }
        }
    }
}

namespace Alvatec.InfiniteRunway.Core
{
    public partial class InfiniteRunwayCore
    {
        /// <summary>
        /// One ApplicationManager for each core, created with it; UIManager.ApplicationManager
        /// returns this instance.
        /// </summary>
        public ApplicationManager ApplicationManager { get; } = new ApplicationManager();

        /// <summary>
        /// The location page's map state, kept while the game runs.
        /// </summary>
        public string MapKey { get; set; }
    }
}
