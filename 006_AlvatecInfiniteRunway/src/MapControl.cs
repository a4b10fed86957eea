#region
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.InfiniteRunway.UI;
using Alvatec.InfiniteRunway.States;
using Alvatec.InfiniteRunway.Cloud;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Alvatec.Logging;
using Color = Microsoft.Xna.Framework.Color;
using Vector3 = Microsoft.Xna.Framework.Vector3;
using Ray = Alvatec.InfiniteRunway.Core.Ray;
using Alvatec.Framework.AviationData;
using Alvatec.InfiniteRunway.ATC;
using Action = System.Action;
#endregion

// ReSharper disable once CheckNamespace
namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Map control
    /// </summary>
    public sealed partial class MapControl : Canvas
    {
        #region Fields
        /// <summary>
        /// How to decide startlocation visibility
        /// </summary>
        public static readonly int START_LOCATIONS_VISIBLE_ALTITUDE = 17500;
        /// <summary>
        /// MapSettings is a struct, so reading Settings into a local gives a copy. To change what
        /// the map uses, assign the whole struct back or set members through this field.
        /// </summary>
        public MapSettings Settings;
        public bool TrackingAirplane;
        /// <summary>
        /// If true a context menu is shown when an single item is selected (or swiped)
        /// </summary>
        public bool ShowContextMenuForSingleItems;

        /// <summary>
        /// If true, the current selection is maintaned when tapping/swiping on the map but no item is found.
        /// </summary>
        public bool MaintainSelectionWhenNoItemFound;

        /// <summary>
        /// If the item info control should be shown when tapping on an item.
        /// </summary>
        public bool EnableMapItemInfo;

        /// <summary>
        /// Default false / Show Map, if true disables any user interaction with the Map ( for editor screen etc. )
        /// </summary>
        public bool DisablePanning;

        /// <summary>
        /// Default true / Show map zoom buttons, if false does not render the Map Buttons.
        /// </summary>
        public bool ButtonsVisible;

        /// <summary>
        /// The mini map view doesn't listen to camara updates etc when isminimap is true so it won't disrupt the main map control
        /// </summary>
        public bool IsMiniMap;

        /// <summary>
        /// If only one selected map item should be selected or multiple selection should work as well
        /// </summary>
        public bool SelectClosestItem;

        /// <summary>
        /// The camera  of the map
        /// </summary>
        public OrbitCamera Camera;

        /// <summary>
        /// The flight track data
        /// </summary>
        public List<FlightPositionReport> CurrentFlightTrack;
        /// <summary>
        /// The stopwatch starts when the control is constructed, so its first elapsed reading
        /// counts from creation, not from the first locate request.
        /// </summary>
        private Stopwatch locatePlaneWatch = Stopwatch.StartNew();


        /// <summary>
        /// Extended settings
        /// </summary>
        private MapSettingsEx extendedSettings;

        /// <summary>
        /// Live status data
        /// </summary>
        public WorldFlightStatus LiveStatusData;
        private ContextMenuEx settingsContextMenu;
        private ATCMapProceduresSelectionControl procedureSelectionControl;
        private double maxFilterAltitude;
        private double minFilterAltitude;
        private List<string> settingsItems;
        private FlightPlan currentATCFlightPlan;
        private ATCMessage currentMessage;
        private int vectoringAltitude;
        private NetworkedATCWorld world;
        private bool reportingPending;
        private bool sendingMissedApproach;
        private bool includeILSClearance;
        private int oceanicTracksFont;
        private float proceduresOpacity;
        private bool showProcedures;
        /// <summary>
        /// When the filter is null, no filtering is applied unless the rendering code handles null
        /// separately. Treat empty and null as distinct cases.
        /// </summary>
        private ProcedureType[] procedureFilter;
        private ProcedureTransition selectedTransition;
        private ProcedureTransition selectedRunwayTransition;
        private int imageGlyphFont;
        private int imageGlyphFontSmall;
        private int imageGlyphFontTiny;
        private int imageGlyphFontTinnyTiny;

        public event EventHandler SelectedItemChanged;

        /// <summary>
        /// Sets the selected item
        /// </summary>
        public object SelectedItem
        {
            // This property has no getter, so callers cannot read the selection back through it.
            // The value lives in the private selectedItem field.
            set
            {

            }
        }
        #endregion

        #region Settings
        /// <summary>
        /// Map Settings
        /// </summary>
        public struct MapSettings
        {
            /// <summary>
            /// Show Navaids VOR / NDB on the Map
            /// </summary>
            [PropertyName("Show Navaids", "Show Navaids in the Map (VOR, NDB...)", 1)]
            public bool ShowNavaids;
            /// <summary>
            /// Show Waypoints / Fixes on the Map
            /// </summary>
            [PropertyName("Show Fixes", "Show Fixes in the Map", 2)]
            public bool ShowFixes;
            /// <summary>
            /// Hide all Approaches
            /// </summary>
            public bool HideAllApproaches;
            /// <summary>
            /// Hide Non-ILS Approaches (RNAV, VOR, NDB)
            /// </summary>
            public bool HideNonILSApproaches;
            /// <summary>
            /// Hide Uncontrolled Airports from Sectional in the Map
            /// </summary>
            public bool HideUncontrolledAirports;
            /// <summary>
            /// Show StartLocation in the Map
            /// </summary>
            public bool ShowStartLocation;
            /// <summary>
            /// Show Number Numbers
            /// </summary>
            public bool ShowRunwayNumbers;
            /// <summary>
            /// Don't show Airspaces
            /// </summary>
            public bool HideAirspaces;
            /// <summary>
            /// Hide Special Use Airspaces (Danger / Prohibited)
            /// </summary>
            public bool HideSpecialUseAirspaces ;
            /// <summary>
            /// Disable Airport when Tapped in the Map
            /// </summary>
            public bool DisableAirportSelection;

            /// <summary>
            /// Hide Aircraft trails
            /// </summary>
            public bool HideTrails;

            /// <summary>
            /// When enabled and in Recongination Mode, only show trails for callsignonly (blacklist)
            /// </summary>
            public bool ShowTunedTrailsOnly;

            /// <summary>
            /// Hide Taxiways
            /// </summary>
            public bool HideTaxiways;
        }

        /// <summary>
        /// A start location on the map
        /// </summary>
        public struct StartLocation
        {
            /// <summary>
            /// StartLoc is typed object, so code that reads it must check its runtime type before
            /// use.
            /// </summary>
            public AirportDefinition Airport;
            public bool IsFinalApproach;
            public object StartLoc;
        }

        [DataContract]
        public class SettingExItem
        {
            string m_Name;
            string m_Value;
            /// <summary>
            /// DataMember attributes are on the properties, so the serialized names are Name and
            /// Value, not the m_ fields.
            /// </summary>
            [DataMember]
            public string Name { set { m_Name = value; } }
            [DataMember]
            public string Value { set { m_Value = value; } }
        }
        /// <summary>
        /// Holds the extended options
        /// </summary>
        [DataContract]
        public class MapSettingsEx
        {
            /// <summary>
            /// Items may be null when nothing has been assigned, so readers of m_Items must allow
            /// for that.
            /// </summary>
            SettingExItem[] m_Items;
            /// <summary>
            /// Gets or sets the items array
            /// </summary>
            [DataMember]
            public SettingExItem[] Items { set { m_Items = value; } }
        }
        #endregion

        #region Region Data
        public void ZoomIn() { }

        public void ZoomOut() { }

        public void ZoomOutToPlanet() { }
        /// <summary>
        /// Double tap event
        /// </summary>
        /// <param name="e"></param>
        protected override void OnFingerDoubleTap(TouchActionEventArgs e)
        {

        }
        /// <summary>
        /// Shows an waypoint
        /// </summary>
        /// <param name="wpt">The waypoint</param>
        /// <param name="altitude">Altitude to zoom into</param>
        /// <param name="select">Should we select it?</param>
        public void ShowWaypoint(IWaypoint wpt, double altitude = 10000, bool select = true)
        {
        }

        /// <summary>
        /// Track the plane
        /// </summary>
        public void TrackPlane()
        {

        }

        private partial class AirspaceAltitudeComparer : IComparer
        {

        }


        #endregion

        #region Track aircraft
        /// <summary>
        /// Locate an plane
        /// </summary>
        public void LocateAirplane(NetworkedAircraft ac)
        {

        }
        #endregion

        #region Extended Settings
        /// <summary>
        /// New settings
        /// </summary>
        public MapSettingsEx SettingsEx
        {
            set
            {

            }
        }
        /// <summary>
        /// Shows the settings menu
        /// </summary>
        public void ShowSettingsMenu(int x, int y)
        {

        }
        /// <summary>
        /// Handler of the context menu
        /// </summary>
        private void SettingsContextMenu_MenuItemClicked(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Apply the settings
        /// </summary>
        private void ApplySettings()
        {

        }
        #endregion

        internal void ShowProceduresSelectionWindow(AirportDefinition airport)
        {
          
        }

        public void HideProcedureSelectionControl()
        {

        }
        /// <summary>
        /// Initialize the menu
        /// </summary>
        private void InitializeSettingsMenuItems()
        {

        }

        public void CloseInfoDialog()
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MapControl()
        {

        }

        private void World_FlightStripsUpdateReceived(object sender, FlightStripsUpdateReceivedEventArgs e)
        {
           
        }


        /// <summary>
        /// Update flightplan to sync it with the service
        /// </summary>
        /// <param name="airplane"></param>
        private void UpdateAirplaneFlightPlan(NetworkedAircraft airplane)
        {

        }
        /// <summary>
        /// Shows the map info relate to the item
        /// </summary>
        public void ShowMapInfoControl(object selectedItem, ref Microsoft.Xna.Framework.Rectangle bounds)
        {
        }


        void ContextMenu_ItemClicked(object sender, EventArgs e)
        {

        }

        void ShowInfoControlATC(bool force = false)
        {

        }

        void SendOnGuardWarning(NetworkedAircraft aircraft)
        {

        }


        void OpenExtendedFlightStripControl(NetworkedAircraft aircraft)
        {

        }

        void OpenSpeedSelectionMenu(NetworkedAircraft aircraft)
        {

        }

        void ProcessAltOrSpeedString(string altOrSpeed)
        {

        }

        void SendGhost( NetworkedAircraft aircraft, ReportReason reason )
        {

        }

        void SendVectoringMessage()
        {

        }

        void SendHeadingVectoringInstruction()
        {

        }

        void SendHold( NetworkedAircraft aircraft )
        {

        }
        void OpenMenuWithMessage(NetworkedAircraft airplane, ATCMessage message)
        {

        }

        void OpenSubMenu(MessageOption option)
        {

        }

        void OpenAltitudeSelectionMenu(NetworkedAircraft airplane)
        {

        }

        void SendSpeedInstruction(int speed)
        {

        }

        void SendAltVectoringInstruction(int alt)
        {

        }

        void SendHeadingAndAltVectoringInstruction(float alt)
        {

        }


        #region ReportLogic
        /// <summary>
        /// tapp event for the map
        /// </summary>
        private void MapControl2_SelectedItemChanged(object sender, EventArgs e)
        {

        }

        private void ATCMapSelectedItemChanged()
        {

        }

        private void NotamsManager_NotamsUpdateReceived(object sender, EventArgs e)
        {

        }

        #endregion
        #region Dispose

        /// <summary>
        /// Dispose the map resources
        /// </summary>
        public override void Dispose()
        {

        }
        #endregion



        #region Render
        /// <summary>
        /// Called by the Engine to Render
        /// </summary>
        /// <param name="context"></param>
        public override void Render(RenderingContext context)
        {

        }

        private void RenderOceanicTracks(RenderingContext context, LineGeometryContext lineGeometryContext)
        {

        }

        /// <summary>
        /// Variables to render airpsace
        /// </summary>
        public Airspace[] SelectedAirspaces { set; private get; }
        /// <summary>
        /// The setter is public and the getter private, so other code can only push airspace IDs
        /// in. Only this class reads them.
        /// </summary>
        public int[] ActiveAirspaceIDs { set; private get; }

        /// <summary>
        /// Renders the selected airpsace
        /// </summary>
        private void RenderSelectedAirspace(RenderingContext context, LineGeometryContext lineGeometryContext)
        {

		}

        private void RenderAirspace(RenderingContext context, LineGeometryContext lineGeometryContext, Airspace airspace, bool showNames)
        {

		}
        #region Aps
        /// <summary>
        /// Procedures opacity
        /// </summary>
        public float ProceduresOpacity { get { return proceduresOpacity; } internal set{ proceduresOpacity= value ; } }
		
		/// <summary>
		/// Show procedures
		/// </summary>
		public bool ShowProcedures { private get { return showProcedures; } set{ showProcedures= value ; } }
		/// <summary>
		/// Sets the approach filter
		/// </summary>
        public ProcedureType[] ProcedureFilter { private get { return procedureFilter; } set{ procedureFilter= value ; } }
		
        /// <summary>
        /// Sets the procedures
        /// </summary>
        public List<Procedure> SelectedProcedures { set; private get; }

        /// <summary>
        /// Sets the selected runway transition
        /// </summary>
        public ProcedureTransition SelectedTransition { private get { return selectedTransition; } set{ selectedTransition= value ; } }
		
		/// <summary>
		/// Sets the selceted runway transition
		/// </summary>
		public ProcedureTransition SelectedRunwayTransition { private get { return selectedRunwayTransition; } set{ selectedRunwayTransition= value ; } }

        /// <summary>
        /// Renders the selected approach
        /// </summary>
        private void RenderApproaches(RenderingContext context, LineGeometryContext lineGeometryContext)
        {
            
		}

        private void RenderProcedureLegWaypoints(RenderingContext context, ProcedureLeg[] legs)
        {

		}
        #endregion

        #region Regions
        private void RenderRegions(LineGeometryContext context)
        {

		}
        #endregion

        #region Start Location
        private void RenderSelectedStartLocation(RenderingContext context, object selectedItem)
        {
			
		}
        private void RenderStartLocation(RenderingContext context, Coordinate location, string glyph, int glyphFont, Color glyphColor, string text, int textFont, Color textColor, float glyphRotationDegrees = 0)
        {

		}
        /// <summary>
        /// Render start locations
        /// </summary>
        private void RenderStartLocations(RenderingContext context, object selectedItem)
        {
			
		}
        /// <summary>
        /// Renders the runway numbers
        /// </summary>
        private void RenderRunwayNumbers(RenderingContext context)
        {
		}
		#endregion

		#region NOTAM Mapping
		/// <summary>
		/// Render notams
		/// </summary>
		private void RenderNotams(RenderingContext context, LineGeometryContext lineGeometryContext)
        {

		}
        private void RenderNotam(RenderingContext context, LineGeometryContext lineGeometryContext, Notam notam)
        {

		}
		#endregion
		#region Utility
		/// <summary>
		/// Scratch render
		/// </summary>
		private void DrawCircle(LineGeometryContext lineGeometryContext, Vector3D position, double radiusMeter, double segments = 36, double start = 0, double end = 360)
        {

		}


        /// <summary>
        /// Render the planes
        /// </summary>
        /// <param name="context"></param>
        void RenderAircraft(RenderingContext context, LineGeometryContext lineGeometryContext)
        {

        }


        void RenderExtendedFlightStripCircle(RenderingContext context, NetworkedAircraft aircraft)
        {

		}

        /// <summary>
        /// Hashset used to keep track of airplanes in general (to indicate if we should resend the request)
        /// </summary>
        List<uint> foundNearby = new List<uint>();

        /// <summary>
        /// Related to render global count
        /// </summary>
        public bool ShowTraffic;
		
        /// <summary>
        /// This is a public field that defaults to 1000. Callers can change it at any time,
        /// including between frames.
        /// </summary>
        public int MaxTrafficAirplanes = 1000;

        private float airplaneTextTimer;

        /// <summary>
        /// Entry 0 is Transparent, so a trail index of 0 draws nothing visible. The table holds
        /// nine entries, so valid indices run from 0 to 8.
        /// </summary>
        private readonly static Color[] AircraftTrailColorLUT =
        {
            Color.Transparent,
            Color.White,
            Color.Red,
            Color.Blue,
            Color.Yellow,
            Color.Purple,
            Color.Cyan,
            Color.Magenta,
            Color.Green
        };

        private void GetAircraftColor(NetworkedAircraft aircraft, bool isTunedToFrequency, out Color aircraftColor, out Color textColor)
        {
            // Both out parameters must be assigned on every path before the method returns. Black
            // is the value a caller gets unless a later assignment replaces it.
            aircraftColor = Color.Black;
            textColor = Color.Black;
		}

        private void RenderAircraftTrail(LineGeometryContext lineGeometryContext, Coordinate aircraftLocation, Queue<ATC.Coordinate> trail)
        {

		}

        private void RenderATCAircraftFPL(LineGeometryContext lineGeometryContext)
        {

		}

        private void RenderAircraftBreadcrumbs(RenderingContext context, Coordinate aircraftLocation, Queue<ATC.Coordinate> trail)
        {

		}

        /// <summary>
        /// Airplane heading detection
        /// </summary>
        private double AircraftHeadingDegrees;

        /// <summary>
        /// The default is 0 until something assigns it, so 0 cannot be told apart from an id that
        /// is actually 0.
        /// </summary>
        int cachedEntityId;

        /// <summary>
        /// Aircraft text font
        /// </summary>
        int aircraftTextFont;

        private void RenderAircraftProjection(RenderingContext context, NetworkedAircraft aircraft)
        {       
            
		}
        private void RenderAircraft(RenderingContext context, Coordinate location, string icon, float heading, Color color)
        {
			
		}

        private void RenderAircraftText(RenderingContext context, NetworkedAircraft airplane, Vector2 screenPosition, Color color)
        {

		}

        /// <summary>
        /// This builder is shared across calls, so each use must clear it first. It also must not
        /// be used from two render paths at once.
        /// </summary>
        StringBuilder stringBuilder = new StringBuilder();

        private void RenderAircraftTextATC(RenderingContext context, NetworkedAircraft aircraft, Vector2 screenPosition, Vector2 iconSize, Color color)
        {

		}

        private void RenderAircraftTextReplay(RenderingContext context, NetworkedAircraft aircraft, Vector2 screenPosition, Vector2 iconSize, Color color)
        {

		}

        /// <summary>
        /// Render flight track
        /// </summary>
        private void RenderFlightTrack(LineGeometryContext lineGeometryContext)
        {

		}

        private void RenderReplayFlightTrack(LineGeometryContext lineGeometryContext, NetworkedAircraft aircraft)
        {

		}


        private void RenderReplayAircraftLocator(RenderingContext context, NetworkedAircraft aircraft, Vector2 screenPosition)
        {

		}

        /// <summary>
        /// These fields keep heading indicator state from one frame to the next. They start at 0,
        /// which gives zero opacity on the first frame.
        /// </summary>
        float lastAPHeading;
        float apHeadingOpacity;
        float apHeadingTargetOpacity;
        float headingTrackIndicatorTime;
        /// <summary>
        /// Draw flight plan
        /// </summary>
        private void RenderFlightPlan(RenderingContext context, LineGeometryContext lineGeometryContext, FlightPlan flightPlan)
        {

		}

        float altitudeReachPointDistance;
        private int atcAircraftFPLPoints;

        /// <summary>
        /// Renders autopilot helpers
        /// </summary>
        private void RenderAutopilotHelpers(RenderingContext context)
        {

        }

        /// <summary>
        /// Render hold marks
        /// </summary>
        private void RenderHold(RenderingContext context, FlightPlan flightPlan)
        {

		}
		#endregion
		#region Regular rendering
		/// <summary>
		/// Render items
		/// </summary>
		/// <param name="context"></param>
		/// <param name="selectedItem">Items to highlight</param>
		private void RenderItems(RenderingContext context, LineGeometryContext lineGeometryContext, object selectedItem)
        {

        }

        private void RenderFilterInfo(RenderingContext context)
        {

		}
        private void RenderReplayInfo(RenderingContext context)
        {

		}
        #endregion
        #endregion
        #region Update
        /// <summary>
        /// Update the map
        /// </summary>
        /// <param name="dt"></param>
        public override void Update(float dt)
        {

        }


        private void UpdateReminders(float dt)
        {

		}

        private void UpdateATCAircraftFPL(NetworkedAircraft aircraft)
        {

        }

        // controls
        Button zoomInButton;
        Button zoomOutButton;
        Button trackButton;
        Button settingsButton;
        MapItemSelectorControl selectorControl;
        MapItemInfoControl infoControl;
        /// <summary>
        /// The selected item
        /// </summary>
        object selectedItem;

        // hide buttons after idle time 
        const float buttonTimeout = 3;
        float buttonHideCurrentTime;

        /// <summary>
        /// States the flag fro the buttons
        /// </summary>
        private void InitButtons()
        {

        }
        protected override void OnBoundsChanged()
        {

        }
    

        private void ShowInfoControl()
        {

        }


        private void SelectorControl_ItemClicked(object sender, EventArgs e)
        {

        }

        private void ShowInfoControl(ref Rectangle rect)
        {

		}

        /// <summary>
        /// Update the button position
        /// </summary>
        private void UpdateButtonPosition()
        {

        }


        private void SetButtonsVisible(bool visible)
        {
           
        }

        private void MapControl2_Camera_OnUSerInteraction(object sender, EventArgs e)
        {

        }
        #endregion

        #region Location
        private MapTilesManager mapTilesManager;
        bool wasPinching;
        Stopwatch lastFingerTimer;
        /// <summary>
        /// Circle size
        /// </summary>
        int circleSize;

        /// <summary>
        /// The explicit false matches the default value. Vectoring starts out not pending.
        /// </summary>
        bool VectoringPending = false;
        /// <summary>
        /// This flag and VectoringPending are separate. A vector can be pending before it has
        /// started.
        /// </summary>
        bool vectoringStarted;
        double currentVectoringTime;
        /// <summary>
        /// This is a nullable struct, so null means no elevation query is in progress. Check
        /// HasValue before reading Value.
        /// </summary>
        Planet.ElevationQuery? elevationQuery;
        float vectoringDistance;
        double vectoringBearing;
        Planet planet;
        double elevationAtFingerPosition;
        private double magneticVariation;

        private void DrawVectoringOverlay(RenderingContext context)
        {

		}

        private void UpdateVectoringOverlay()
        {

		}

        private ATCEntity entity;
        private ATCEntityControl atcEntityControl;
        /// <summary>
        /// Sets the entity
        /// </summary>
        public ATCEntity Entity { set{ entity= value ; } }

        /// <summary>
        /// Sets the list of items that have been tapped
        /// </summary>
        List<object> tappedItems;

        /// <summary>
        /// Sets the ATC entity control
        /// </summary>
        public ATCEntityControl ATCEntityControl { set{ atcEntityControl= value ; } }
		
		/// <summary>
		/// Enable map commands
		/// </summary>
		public bool EnableMapCommands;
		
		/// <summary>
		/// Enable vectoring
		/// </summary>
		public bool EnableVectoring;

        /// <summary>
        /// Alternate display mode
        /// </summary>
        public bool ShowCallSignsWhenSelected;
		#region Input
		internal override void OnFingerMoved(TouchActionEventArgs e)
        {

        }

        internal override void OnFingerPressed(TouchActionEventArgs e)
        {

        }
        /// <summary>
        /// Events
        /// </summary>
        internal override void OnFingerReleased(TouchActionEventArgs e)
        {

        }

        internal override void OnTap(TouchActionEventArgs e)
        {

        }

        ContextMenuEx contextMenu;

        protected override void CheckLongPress()
        {

		}

        protected override void OnLongPress(TouchActionEventArgs e)
        {

		}

        /// <summary>
        /// This stays null when no aircraft is being vectored, so check it before use.
        /// </summary>
        NetworkedAircraft vectoredAircraft;

        /// <summary>
        /// Looks for map items at the screen location
        /// </summary>
        /// <param name="screenLocation">Location on the map to search from</param>
        /// <param name="tappedItems">The found items are added to this list</param>
        private void GetTappedItems(Vector2 screenLocation, List<object> tappedItems)
        {

		}

        /// <summary>
        /// Hashset used to keep track of airplanes in general 
        /// </summary>
        List<uint> mapItemsFound = new List<uint>();

        /// <summary>
        /// One comparer instance is reused, and it holds the map center in its lat and lon fields.
        /// Call SetCenterLocation before each sort, or the order is measured from the previous
        /// center.
        /// </summary>
        WaypointDistanceComparer distanceComparer = new WaypointDistanceComparer();

        /// <summary>
        /// A comparer that sorts waypoints, airplanes and Airports, and Airspaces by their distance from the center of the current map screen
        /// </summary>
        private partial class WaypointDistanceComparer : IComparer<object>
        {
            // latitude and longitude of the map view center in radians
            double lat, lon;

            /// <summary>
            /// Sets the map center location
            /// </summary>
            /// <param name="latRad">Latitude in radians</param>
            /// <param name="lonRad">Longitude in radians</param>
            public void SetCenterLocation(double latRad, double lonRad)
            {

            }
        }

        /// <summary>
        /// This list is reused between searches to avoid allocating a new one. Clear it before each
        /// use so results from an earlier search do not carry over.
        /// </summary>
        List<object> tmpResultsList = new List<object>();

        /// <summary>
        /// The value is 0 until it is assigned, which would make the touch area empty.
        /// </summary>
        int touchAreaDp;

        /// <summary>
        /// Process the scroll
        /// </summary>
        private void ProcessScrollWheel(float dt)
        {

        }
        #endregion
        #endregion
    }
}
