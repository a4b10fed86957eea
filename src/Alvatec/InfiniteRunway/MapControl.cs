#region
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.InfiniteRunway.UI;
using Alvatec.InfiniteRunway.Cloud;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Color = Microsoft.Xna.Framework.Color;
using Vector3 = Microsoft.Xna.Framework.Vector3;
using Alvatec.Framework.AviationData;
using Alvatec.InfiniteRunway.ATC;
using RenleLix.Cloud.Multiplayer.Shared;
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
        private int imageGlyphFont;
        private int imageGlyphFontSmall;
        private int imageGlyphFontTiny;
        private int imageGlyphFontTinnyTiny;

        public event EventHandler SelectedItemChanged;

        /// <summary>
        /// Sets the selected item; a change raises SelectedItemChanged.
        /// </summary>
        public object SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                if (!Equals(selectedItem, value))
                {
                    selectedItem = value;
                    SelectedItemChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The users a replay follows; null outside replays.
        /// </summary>
        public BindingList<Guid> FilteredUsers;

        /// <summary>
        /// Where a map was tapped last.
        /// </summary>
        public static Coordinate ClickLocation;

        /// <summary>
        /// An ATC aircraft picked on the map.
        /// </summary>
        public class ATCAircraftWaypoint
        {
            public NetworkedAircraft Airplane;
            public Guid ID { get { return Airplane.ID; } }
            public string Name { get { return Airplane.Name; } }
            public string UserName { get { return Airplane.UserName; } }
            public string AircraftName { get { return Airplane.AircraftName; } }
            public string SituationString { get { return Airplane.SituationString; } }
        }

        /// <summary>
        /// Label boxes of the procedures drawn this frame, so later labels move clear of them.
        /// </summary>
        private Rectangle[] bounds = new Rectangle[64];

        /// <summary>
        /// Where the finger went down on the map.
        /// </summary>
        private Vector2? mouseDownPosition;

        private int lastScrollWheelValue;

        /// <summary>
        /// The selected ATC aircraft's filed route in world positions, the aircraft a replay
        /// located last, and the speech whose speaker blinks.
        /// </summary>
        private Vector3D[] ATCAircraftFPL;
        private Guid locatedPlaneID;
        private SpeechSystem speechService = InfiniteRunwayGame.Instance?.Services.GetService(typeof(SpeechSystem)) as SpeechSystem;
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
            public string Name { get { return m_Name; } set { m_Name = value; } }
            [DataMember]
            public string Value { get { return m_Value; } set { m_Value = value; } }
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
            public SettingExItem[] Items { get { return m_Items; } set { m_Items = value; } }
        }
        #endregion

        #region Region Data
        public void ZoomIn() { Camera.ZoomIn(); }

        public void ZoomOut() { Camera.ZoomOut(); }

        public void ZoomOutToPlanet()
        {
            Geodesy.NormalToWorld(Ellipsoid.Default, ref Camera.CenterLocation, 0, out Vector3D center);
            Camera.CenterToLocation(center, true, Camera.MaxAltitude);
        }
        /// <summary>
        /// Double tap event: flies to the point tapped at half the altitude
        /// </summary>
        /// <param name="e"></param>
        protected override void OnFingerDoubleTap(TouchActionEventArgs e)
        {
            base.OnFingerDoubleTap(e);
            if (!DisablePanning && mapTilesManager.FromMap((int)e.Position.X, (int)e.Position.Y, out Vector3D world))
            {
                Camera.CenterToLocation(world, true, Camera.Altitude / 2);
            }
        }
        /// <summary>
        /// Shows an waypoint
        /// </summary>
        /// <param name="wpt">The waypoint</param>
        /// <param name="altitude">Altitude to zoom into</param>
        /// <param name="select">Should we select it?</param>
        public void ShowWaypoint(IWaypoint wpt, double altitude = 10000, bool select = true)
        {
            Geodesy.LatLonToWorld(Ellipsoid.Default, wpt.Location.LatitudeRad, wpt.Location.LongitudeRad, 0, out Vector3D world, out Vector3D normal);
            Camera.CenterToLocation(world, true, altitude);
            if (select)
            {
                SelectedItem = wpt;
            }
        }

        /// <summary>
        /// Track the plane
        /// </summary>
        public void TrackPlane()
        {

        }

        private partial class AirspaceAltitudeComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                return ((Airspace)x).Floor.CompareTo(((Airspace)y).Floor);
            }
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
        /// Constructor: the map shows start locations and navaids, and has its own orbit camera
        /// </summary>
        public MapControl()
        {
            Settings.ShowStartLocation = true;
            Settings.ShowNavaids = true;
            Settings.ShowRunwayNumbers = true;
            ButtonsVisible = true;
            SelectClosestItem = true;
            Camera = new OrbitCamera();
            Camera.Create();
            Camera.IsActive = true;
            Camera.OnUserInteraction += MapControl2_Camera_OnUSerInteraction;
            mapTilesManager = MapTilesManager.Instance;
            SelectedProcedures = new List<Procedure>();
            ProcedureFilter = new ProcedureType[0];
            CurrentFlightTrack = new List<FlightPositionReport>();
            tappedItems = new List<object>();
            lastFingerTimer = new Stopwatch();
            maxFilterAltitude = double.MaxValue;
            minFilterAltitude = double.MinValue;
            touchAreaDp = UIUtils.ScaleForCurrentDPI(25);
            aircraftTextFont = -1;
            imageGlyphFont = UIUtils.GetFontForCurrentDpi(Theme.DefaultGlyphFontFamily, 20);
            imageGlyphFontSmall = UIUtils.GetFontForCurrentDpi(Theme.DefaultGlyphFontFamily, 14);
            imageGlyphFontTiny = UIUtils.GetFontForCurrentDpi(Theme.DefaultGlyphFontFamily, 10);
            imageGlyphFontTinnyTiny = UIUtils.GetFontForCurrentDpi(Theme.DefaultGlyphFontFamily, 6);
            InitButtons();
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
            Camera.OnUserInteraction -= MapControl2_Camera_OnUSerInteraction;
            base.Dispose();
        }
        #endregion



        #region Render
        /// <summary>
        /// Called by the Engine to Render: the tiles, the selected item, the session's NOTAMs, the
        /// aircraft, the start locations (or the runway numbers), then the buttons
        /// </summary>
        /// <param name="context"></param>
        public override void Render(RenderingContext context)
        {
            if (!Visibility)
            {
                return;
            }
            mapTilesManager.Settings = Settings;
            mapTilesManager.SelectedItem = selectedItem;
            context.PushClip(Bounds);
            mapTilesManager.StartRender(context, Bounds, Camera, 1, out LineGeometryContext lineGeometryContext);
            RenderItems(context, lineGeometryContext, selectedItem);
            RenderNotams(context, lineGeometryContext);
            RenderAircraft(context, lineGeometryContext);
            RenderStartLocations(context, selectedItem);
            RenderSelectedStartLocation(context, selectedItem);
            RenderRunwayNumbers(context);
            mapTilesManager.EndRender(context);
            context.Pop();
            base.Render(context);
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

        #region Aps
        /// <summary>
        /// Procedures opacity
        /// </summary>
        public float ProceduresOpacity { get { return proceduresOpacity; } internal set{ proceduresOpacity= value ; } }
		
		
        /// <summary>
        /// Sets the procedures
        /// </summary>
        public List<Procedure> SelectedProcedures { get; set; }

		


        #endregion

        #region Regions
        #endregion

        #region Start Location
		#endregion

		#region NOTAM Mapping
		#endregion
		#region Utility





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



        /// <summary>
        /// This builder is shared across calls, so each use must clear it first. It also must not
        /// be used from two render paths at once.
        /// </summary>
        StringBuilder stringBuilder = new StringBuilder();







        /// <summary>
        /// These fields keep heading indicator state from one frame to the next. They start at 0,
        /// which gives zero opacity on the first frame.
        /// </summary>
        float lastAPHeading;
        float apHeadingOpacity;
        float apHeadingTargetOpacity;
        float headingTrackIndicatorTime;

        float altitudeReachPointDistance;
        private int atcAircraftFPLPoints;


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
            mapTilesManager.RenderMapItem(context, lineGeometryContext, selectedItem);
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
        /// Update the map: the wheel zooms, the camera moves, the tiles follow it, and the buttons
        /// hide after buttonTimeout seconds without input
        /// </summary>
        /// <param name="dt"></param>
        public override void Update(float dt)
        {
            ProcessScrollWheel(dt);
            Camera.Update(dt);
            mapTilesManager.Update(dt, Bounds, Camera);
            airplaneTextTimer += dt;
            buttonHideCurrentTime += dt;
            if (buttonHideCurrentTime > buttonTimeout)
            {
                SetButtonsVisible(false);
            }
            base.Update(dt);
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
        /// States the flag fro the buttons: zoom in and out
        /// </summary>
        private void InitButtons()
        {
            zoomInButton = new Button { ImageGlyph = Theme.Glyphs.SearchPlus };
            zoomInButton.ButtonClicked += (sender, e) => ZoomIn();
            AddChild(zoomInButton);
            zoomOutButton = new Button { ImageGlyph = Theme.Glyphs.SearchMinus };
            zoomOutButton.ButtonClicked += (sender, e) => ZoomOut();
            AddChild(zoomOutButton);
            UpdateButtonPosition();
        }
        protected override void OnBoundsChanged()
        {
            base.OnBoundsChanged();
            // The base constructor sizes the control before the buttons exist.
            if (zoomInButton != null)
            {
                UpdateButtonPosition();
            }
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
        /// Update the button position: stacked at the bottom right
        /// </summary>
        private void UpdateButtonPosition()
        {
            int size = UIUtils.ScaleForCurrentDPI(44);
            int margin = UIUtils.ScaleForCurrentDPI(10);
            zoomInButton.Bounds = new Rectangle(Bounds.Right - size - margin, Bounds.Bottom - 2 * (size + margin), size, size);
            zoomOutButton.Bounds = new Rectangle(Bounds.Right - size - margin, Bounds.Bottom - size - margin, size, size);
        }


        private void SetButtonsVisible(bool visible)
        {
            zoomInButton.Visibility = visible && ButtonsVisible;
            zoomOutButton.Visibility = visible && ButtonsVisible;
        }

        private void MapControl2_Camera_OnUSerInteraction(object sender, EventArgs e)
        {
            buttonHideCurrentTime = 0;
            SetButtonsVisible(true);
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
        public ATCEntity Entity { get { return entity; } set{ entity= value ; } }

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
        /// <summary>
        /// Drags the map: the ground under the finger's last position moves under its new one
        /// </summary>
		internal override void OnFingerMoved(TouchActionEventArgs e)
        {
            base.OnFingerMoved(e);
            TotalTraveledDistance += (e.Position - e.PreviousPosition).Length();
            if (DisablePanning)
            {
                return;
            }
            mapTilesManager.FromMap((int)e.PreviousPosition.X, (int)e.PreviousPosition.Y, out Vector3D from);
            mapTilesManager.FromMap((int)e.Position.X, (int)e.Position.Y, out Vector3D to);
            Camera.CenterLocation += Vector3D.Normalize(from) - Vector3D.Normalize(to);
            Camera.CenterLocation.Normalize();
            TrackingAirplane = false;
        }

        internal override void OnFingerPressed(TouchActionEventArgs e)
        {
            base.OnFingerPressed(e);
            mouseDownPosition = e.Position;
            TotalTraveledDistance = 0;
            lastFingerTimer.Restart();
            Camera.StopAnimations();
            MapControl2_Camera_OnUSerInteraction(this, EventArgs.Empty);
        }
        /// <summary>
        /// Events
        /// </summary>
        internal override void OnFingerReleased(TouchActionEventArgs e)
        {
            base.OnFingerReleased(e);
            lastFingerTimer.Stop();
        }

        /// <summary>
        /// A tap that did not drag selects the closest item under the finger; a tap on no item
        /// clears the selection unless MaintainSelectionWhenNoItemFound
        /// </summary>
        internal override void OnTap(TouchActionEventArgs e)
        {
            base.OnTap(e);
            if (TotalTraveledDistance > touchAreaDp)
            {
                return;
            }
            tappedItems.Clear();
            GetTappedItems(e.Position, tappedItems);
            if (tappedItems.Count > 0)
            {
                SelectedItem = tappedItems[0];
            }
            else if (!MaintainSelectionWhenNoItemFound)
            {
                SelectedItem = null;
            }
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
            if (!mapTilesManager.FromMap((int)screenLocation.X, (int)screenLocation.Y, out Vector3D world))
            {
                return;
            }
            var airports = InfiniteRunwayCore.Instance.AviationDataManager.AirportDefinitions;

            // Start locations and runway ends (and their final approach points) within the touch
            // area of the airports in view.
            if (StartLocationVisible())
            {
                foundNearby.Clear();
                mapTilesManager.FindVisibleItems(foundNearby);
                foreach (uint id in foundNearby)
                {
                    AirportDefinition airport = id < airports.AirportCount ? airports.GetAirportFromId((int)id) : null;
                    if (airport == null)
                    {
                        continue;
                    }
                    foreach (Alvatec.InfiniteRunway.StartLocation startLocation in airport.StartLocations)
                    {
                        if ((mapTilesManager.ToScreen(startLocation.Location) - screenLocation).Length() < touchAreaDp)
                        {
                            tappedItems.Add(new StartLocation { Airport = airport, StartLoc = startLocation });
                        }
                    }
                    foreach (RunwayDefinition runway in airport.Runways)
                    {
                        foreach (RunwayEndDefinition runwayEnd in runway.RunwayEnds)
                        {
                            if ((mapTilesManager.ToScreen(runwayEnd.Location) - screenLocation).Length() < touchAreaDp)
                            {
                                tappedItems.Add(new StartLocation { Airport = airport, StartLoc = runwayEnd });
                            }
                            if (!CloudService.LiveMode && (mapTilesManager.ToScreen(Runway.ProjectFinalApproach(runwayEnd, Runway.UIApproachDistanceMeters)) - screenLocation).Length() < touchAreaDp)
                            {
                                tappedItems.Add(new StartLocation { Airport = airport, StartLoc = runwayEnd, IsFinalApproach = true });
                            }
                        }
                    }
                }
            }

            // Airports whose reference point is within the touch area, at the map's scale there.
            if (!Settings.DisableAirportSelection)
            {
                mapItemsFound.Clear();
                double metersPerPixel = Camera.Altitude * Math.Tan(MathHelperD.PiOver4 / 2) * 2 / Bounds.Height;
                mapTilesManager.FindNearbyItems(world, touchAreaDp * metersPerPixel, mapItemsFound);
                foreach (uint id in mapItemsFound)
                {
                    if (id < airports.AirportCount)
                    {
                        tappedItems.Add(airports.GetAirportFromId((int)id));
                    }
                }
            }

            Geodesy.WorldToLatLon(Ellipsoid.Default, ref world, out double latitude, out double longitude, out double altitude);
            ClickLocation = Coordinate.FromRad(latitude, longitude);
            distanceComparer.SetCenterLocation(latitude, longitude);
            tappedItems.Sort(distanceComparer);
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
                lat = latRad;
                lon = lonRad;
            }

            public int Compare(object x, object y)
            {
                return Distance(x).CompareTo(Distance(y));
            }

            /// <summary>
            /// Airspaces, and anything without a location, sort last.
            /// </summary>
            private double Distance(object item)
            {
                if (item is StartLocation)
                {
                    item = ((StartLocation)item).StartLoc;
                }
                Coordinate location;
                if (item is IWaypoint)
                {
                    location = ((IWaypoint)item).Location;
                }
                else if (item is Alvatec.InfiniteRunway.StartLocation)
                {
                    location = ((Alvatec.InfiniteRunway.StartLocation)item).Location;
                }
                else if (item is RunwayEndDefinition)
                {
                    location = ((RunwayEndDefinition)item).Location;
                }
                else if (item is NetworkedAircraft)
                {
                    location = ((NetworkedAircraft)item).Location;
                }
                else
                {
                    return double.MaxValue;
                }
                return Geodesy.Distance(Ellipsoid.Default, lat, lon, location.LatitudeRad, location.LongitudeRad);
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
        /// Process the scroll: the mouse wheel over the map zooms in or out
        /// </summary>
        private void ProcessScrollWheel(float dt)
        {
            var mouse = Microsoft.Xna.Framework.Input.Mouse.GetState();
            if (Bounds.Contains(mouse.X, mouse.Y) && mouse.ScrollWheelValue != lastScrollWheelValue)
            {
                if (mouse.ScrollWheelValue > lastScrollWheelValue)
                {
                    ZoomIn();
                }
                else
                {
                    ZoomOut();
                }
                MapControl2_Camera_OnUSerInteraction(this, EventArgs.Empty);
            }
            lastScrollWheelValue = mouse.ScrollWheelValue;
        }
        #endregion
        #endregion
    }
}
