/*
 * Builds and drives the in-flight display: an instrument panel, a map and flight-plan panel, rows
 * of soft buttons along the bottom edge, a replay panel and the on-screen flight controls. All of
 * these are created in the constructor and added to the current page's UI manager, so the
 * constructor must run before Update, Render or most property setters, which all touch those
 * controls. Only one button row shows at a time: Push and Pop queue the switch through the
 * dispatcher, keep a stack of rows, and remember each row's last focused button. Each frame,
 * Update copies aircraft, autopilot and replay state into the checkboxes and labels, and Render
 * refreshes the instrument readouts. The throttle, rudder and trim controls write into
 * input-service axes that the constructor switches to override mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Alvatec.Scripting;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
    public partial class Hud2
    {
        #region API
        private const string AutopilotOffString = "\r\nAUTOPILOT: OFF";
        private const string AutopilotString = "\r\nAUTOPILOT: ON";
        private const string AutopilotAltString = "\r\n  ALT: {0}ft {1}";
        private const string AutopilotHdgString = "\r\n  HDG: {0} {1}";
        private const string AutopilotVSString = "\r\n  VS: {0}ft/min {1}";
        private const string AutopilotSpeedString = "\r\n  SPEED: {0}kts {1}";
        private const string OffString = "(OFF)";
        protected bool showFlightParametersChanged;
        private ValueScaleControl airspeedIndicator;
        private ValueScaleControl altimeter;
        private FlatHudCompass compass;
        private MapControl map;
        private TextBlock verticalSpeedLabel;
        private TextBlock groundSpeedLabel;
        private TextBlock OATLabel;
        private AutopilotStatusControl autopilotStatusTextBlock;
        private Grid mainButtonsGrid;
        private Grid mapButtonsGrid;
        private Grid autopilotGrid1;
        private Grid autopilotGrid2;
        private Grid debugGrid1;
        private Grid debugGrid2;
        private Grid insetGrid;
        private CheckBox brakesButton;
        private CheckBox spoilersButton;
        private CheckBox landingGearButton;
        private Slider throttleSlider;
        private Slider rudderSlider;
        private Canvas controlsPanel;
        private UIControl buttonsGrid;
        private UIControl cameraButtonGrid;
        private CheckBox reverseThrustButton;
        private Grid fplGrid;
        private Grid waypointInfoGrid;
        private ListBox runwaysListbox;
        private Grid runwaysGrid;
        /// <summary>
        /// Backing field for CurrentWaypoint. Assign it through the property so that the
        /// waypoint-info grid and the runways list are refreshed too.
        /// </summary>
        private IWaypoint currentWaypoint;

        private Canvas hudPanelsContainer;
        private Canvas pfdPanel;
        private Canvas mfdPanel;
        private AttitudeIndicator attitudeIndicator;
        private Button altButton;
        private Button autopilotButton;
        private Button hdgButton;
        private Button speedButton;
        private Button vsButton;
        private Button showFlightParametersButtton;
        /// <summary>
        /// Read through the core singleton on each access, so it follows whatever aircraft the core
        /// currently holds rather than one captured at construction.
        /// </summary>
        public UserAircraft Aircraft
        {
            get
            {
                return InfiniteRunwayCore.Instance.Aircraft;
            }
        }

        /// <summary>
        /// Set true by the constructor and then driven by the DeclutterLevel setter, which makes it
        /// true for None and One. The map's back button and UpdateHudStatus read it to decide
        /// whether the instrument panel may be shown again.
        /// </summary>
        public bool ShowFlightParameters { get; set; }

        public IWaypoint CurrentWaypoint
        {
            get
            {
                return currentWaypoint;
            }
            set
            {
                // Assigning the waypoint refreshes the waypoint-info grid and the runways list at
                // once, so the map's selection handler needs no separate refresh call.
                currentWaypoint = value;
                UpdateCurrentWaypoint();
            }
        }

        public MFDPage CurrentMFDPage
        {
            get
            {
                return currentMFDPage;
            }
            set
            {
                // The page grids and the FPL/WPT buttons follow the page immediately on
                // assignment; the constructor's final assignment of FlightPlan sets their first
                // state.
                currentMFDPage = value;
                UpdateMFDPage();
            }
        }

        public DeclutterLevel DeclutterLevel
        {
            get
            {
                return declutterLevel;
            }
            set
            {
                // Traced per level: None shows the inset and the flight parameters; One hides the
                // inset but keeps the parameters; Two hides both; All shows only the compass. The
                // compass is visible only at All. This setter uses the compass, the inset button
                // and the instrument panel, so it works only after the constructor has created
                // them.
                declutterLevel = value;
                compass.Visibility = (DeclutterLevel == DeclutterLevel.All);
                ShowInset = declutterLevel <= DeclutterLevel.None;
                insetMapButton.Visibility = ShowInset;
                ShowFlightParameters = declutterLevel <= DeclutterLevel.One;
                pfdPanel.Visibility = ShowFlightParameters;
            }
        }

        /// <summary>
        /// Works as a radio group: each grid and button matches one page value, so at most one grid
        /// is visible and one button checked. Any other page value hides both grids and unchecks
        /// both buttons.
        /// </summary>
        private void UpdateMFDPage()
        {
            fplGrid.Visibility = CurrentMFDPage == MFDPage.FlightPlan;
            waypointInfoGrid.Visibility = CurrentMFDPage == MFDPage.WayPointInfo;
            flightPlanButton.Checked = CurrentMFDPage == MFDPage.FlightPlan;
            wayPointButton.Checked = CurrentMFDPage == MFDPage.WayPointInfo;
        }

        private void UpdateCurrentWaypoint()
        {
            waypointInfoGrid.DataContext = CurrentWaypoint;
            // A null waypoint, such as when the map selection is cleared, is not an
            // AirportDefinition. It takes the else branch, which hides the runways grid and
            // empties the list.
            if (CurrentWaypoint is AirportDefinition)
            {
                AirportDefinition airport = CurrentWaypoint as AirportDefinition;
                runwaysGrid.Visibility = true;
                runwaysListbox.ItemsSource = airport.Runways;
                // Selecting the first runway gives the vectors-to-final buttons a runway to read
                // without the user picking one first.
                runwaysListbox.SelectedIndex = 0;
            }
            else
            {
                runwaysGrid.Visibility = false;
                runwaysListbox.ItemsSource = null;
            }
        }

        public bool CanShowControls
        {
            get { return canShowControls; }
            set
            {
                canShowControls = value;
                // The same value also drives the in-game menu and camera rows, so turning this off
                // on the map screens hides the throttle and other controls until the value is set
                // back on.
                buttonsGrid.Visibility = value;
                cameraButtonGrid.Visibility = value;
                // The paused flight's panel keeps off the map screens too, and comes back with the
                // flight's buttons while the flight is paused.
                controlsPanel.FindControl("PausedGamePanel").Visibility = value && InfiniteRunwayCore.Instance.PausedState;
            }
        }

        public bool DisableButtonsAutoHide { get; set; }

        public bool ShowButtons
        {
            get
            {
                // Whether the buttons count as shown depends on the mode. During replay it is the
                // replay panel; otherwise it is the canvas holding the soft-button rows.
                if (InfiniteRunwayCore.Instance.ReplayManager.PlayState == PlayState.Replay)
                {
                    return replayPanel.Visibility;
                }
                else
                {
                    return buttonsCanvas.Visibility;
                }
            }

            set
            {
                // With auto-hide disabled, the requested value is ignored: the menu, camera and
                // soft-button rows are all forced visible, and the method returns before the
                // replay or CanShowControls rules below are applied.
                if (DisableButtonsAutoHide)
                {                 
                    buttonsGrid.Visibility = true;
                    cameraButtonGrid.Visibility = true;
                    buttonsCanvas.Visibility = true;
                    return;
                }

                if (InfiniteRunwayCore.Instance.ReplayManager.PlayState == PlayState.Replay)
                {
                    replayPanel.Visibility = value;
                    cameraButtonGrid.Visibility = value;
                }
                else
                {
                    // While CanShowControls is off, which is the case on the map screens, the menu
                    // and camera rows stay hidden whatever value comes in; only the soft-button
                    // canvas follows it.
                    if (this.CanShowControls)
                    {
                        buttonsGrid.Visibility = value;
                        cameraButtonGrid.Visibility = value;
                    }

                    buttonsCanvas.Visibility = value;
                }
            }
        }

        /// <summary>
        /// Set by the constructor as its first step and cleared by Dispose, so it refers to the
        /// most recently built display until that display is disposed.
        /// </summary>
        public static Hud2 Instance { get; private set; }

        internal void Dispose()
        {
            // Undoes the constructor's hookups: the camera subscription is removed, and the
            // ToggleHUD command is pointed at an empty action so that it no longer calls into this
            // instance.
            InfiniteRunwayCore.Instance.CameraChanged -= new EventHandler(Instance_CameraChanged);
            Instance = null;
            InfiniteRunwayGame.Instance.CommandManager.ToggleHUD.Executing = parameters => { };
        }
        #endregion
        /// <summary>
        /// A full-screen touch area sized to the back buffer. It is disabled while the map is open
        /// and re-enabled by the map's back button.
        /// </summary>
        private JoystickPanningArea joystickPanningArea = new JoystickPanningArea();
        /// <summary>
        /// Created with the object rather than in the constructor. UpdateMFDPage sets their Checked
        /// state whenever the page changes, and the map button row holds them.
        /// </summary>
        private Button wayPointButton = new Button();
        private Button flightPlanButton = new Button();

        public Hud2()
        {
            // Assigned before anything else, so the static Instance refers to this object
            // throughout construction.
            Instance = this;

            // Setting Visible here runs its setter before any panel exists; the null checks in
            // that setter are what keep this line from failing.
            Visible = true;
            InfiniteRunwayCore.Instance.CameraChanged += new EventHandler(Instance_CameraChanged);

            pfdPanel = new Canvas()
            {
                Bounds = new Rectangle(0, 0, 800, 480),
                ShowOutline = false,
                ShowBackground = false
            };

            // The map panel is 440 tall against the 480 of the other two panels, which leaves the
            // bottom 40 units clear. CreateGrid's button rows are 39 tall on a 480-high back
            // buffer. The panel starts hidden until the MAP button opens it.
            mfdPanel = new Canvas()
            {
                Bounds = new Rectangle(0, 0, 800, 440),
                ShowOutline = false,
                ShowBackground = false,
                Visibility = false
            };

            hudPanelsContainer = new Canvas()
            {
                Bounds = new Rectangle(0, 0, 800, 480),
                ShowOutline = false,
                ShowBackground = false
            };

            hudPanelsContainer.AddChild(pfdPanel);
            hudPanelsContainer.AddChild(mfdPanel);
            WindowContainer.Instance.CurrentPage.UIManager.AddChild(hudPanelsContainer);

            ShowFlightParameters = true;

            Enabled = true;
            // The controls below are looked up by name in the loaded XML and cast with as. A name
            // that is missing or of the wrong type yields null, and the next member access on it
            // throws, so the names must match the page files.
            Canvas hudPanel = XamlLoader.Load("UI/Pages/HudPage.xml");
            pfdPanel.AddChild(hudPanel);

            airspeedIndicator = hudPanel.FindControl("airspeedIndicator") as ValueScaleControl;
            altimeter = hudPanel.FindControl("altimeter") as ValueScaleControl;
            // The scales in knots and feet, a labelled mark each six intervals; Max above Min gives each a span at 0 too.
            airspeedIndicator.Min = 0;
            airspeedIndicator.Max = 60;
            airspeedIndicator.Interval = 10;
            airspeedIndicator.VisibleExtends = 301;
            airspeedIndicator.SmallTicks = 2;
            altimeter.Min = 0;
            altimeter.Max = 600;
            altimeter.Interval = 100;
            altimeter.VisibleExtends = 3001;
            altimeter.SmallTicks = 2;
            verticalSpeedLabel = hudPanel.FindControl("verticalSpeedLabel") as TextBlock;
            // UIColor is static and shared by every instance; Render sets it back to light green
            // each frame.
            verticalSpeedLabel.Foreground = UIColor;
            verticalSpeedLabel.Shadow = true;
            verticalSpeedLabel.ShowBackground = false;
            verticalSpeedLabel.ShowOutline = false;

            OATLabel = hudPanel.FindControl("OATLabel") as TextBlock;
            OATLabel.Foreground = UIColor;
            OATLabel.Shadow = true;
            OATLabel.ShowBackground = false;
            OATLabel.ShowOutline = false;

            groundSpeedLabel = hudPanel.FindControl("groundSpeedLabel") as TextBlock;
            groundSpeedLabel.Foreground = UIColor;
            groundSpeedLabel.ShowBackground = false;
            groundSpeedLabel.ShowOutline = false;
            groundSpeedLabel.Shadow = true;

            compass = hudPanel.FindControl("hudCompass") as FlatHudCompass;

            attitudeIndicator = new AttitudeIndicator();
            // Inserted as the first child of the instrument panel, ahead of the loaded HUD page,
            // and sized to the full back buffer rather than to the 800×480 panel.
            pfdPanel.AddChild(attitudeIndicator, 0);
            attitudeIndicator.Bounds = new Rectangle(0, 0, InfiniteRunwayGame.Instance.Graphics.PreferredBackBufferWidth, InfiniteRunwayGame.Instance.Graphics.PreferredBackBufferHeight);

            Canvas mapPanel = XamlLoader.Load("UI/Pages/MapPage.xml");

            flightPlanDataGrid = mapPanel.FindControl("flightPlanDataGrid") as DataGrid;
            flightPlanDataGrid.Font = UIUtils.GetFontForCurrentResolution("Consolas", 11);
            // The cell handler draws each cell itself so that it can recolour the row of the
            // flight plan's next waypoint.
            flightPlanDataGrid.CellRendering += new DataGrid.RenderingCellDelegate(flightPlanDataGrid_CellRendering);
            flightPlanDataGrid.ItemsSource = InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.Waypoints;

            Button removeWaypointButton = mapPanel.FindControl("removeWaypointButton") as Button;
            // Each flight-plan change below is followed by handing the data grid the plan's
            // Waypoints collection again, so the grid shows the list as it is after the change.
            removeWaypointButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.RemoveWaypoint(flightPlanDataGrid.SelectedItem as Waypoint);
                flightPlanDataGrid.ItemsSource = InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.Waypoints;
            });
            Button clearFplButton = mapPanel.FindControl("clearFplButton") as Button;
            clearFplButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.Clear();
                flightPlanDataGrid.ItemsSource = InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.Waypoints;
            });
            Button activateLegButton = mapPanel.FindControl("activateLegButton") as Button;
            activateLegButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                // Activating a leg changes the plan's active leg but not its list, so no
                // ItemsSource refresh follows here.
                InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.ActivateLeg(flightPlanDataGrid.SelectedItem as Waypoint);
            });

            map = mapPanel.FindControl("mapControl") as MapControl;
            map.ShowTraffic = true;
            // Picking anything on the map makes it the current waypoint, through the property's
            // refresh, and switches the right-hand page to waypoint info.
            map.SelectedItemChanged += new EventHandler((object param0, EventArgs param1) =>
            {
                CurrentWaypoint = map.SelectedItem as IWaypoint;
                CurrentMFDPage = MFDPage.WayPointInfo;
            });

            fplGrid = mapPanel.FindControl("flightPlanGrid") as Grid;
            waypointInfoGrid = mapPanel.FindControl("infoGrid") as Grid;

            Button lowEndVectorsButton = mapPanel.FindControl("lowEndVectorsButton") as Button;
            // These two buttons are optional in the page file: a missing button is skipped. When
            // present, they start hidden.
            if (lowEndVectorsButton != null)
            {
                lowEndVectorsButton.Visibility = false;
                lowEndVectorsButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
                {
                    // The runway comes from the runways list and the airport from the map
                    // selection. Either may be null if it is not a runway or an airport; that null
                    // is passed on to VectorsToFinal as it is.
                    RunwayDefinition runway = runwaysListbox.SelectedItem as RunwayDefinition;
                    AirportDefinition airport = map.SelectedItem as AirportDefinition;
                    InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.VectorsToFinal(airport, runway, RunwayEnd.Low);
                    flightPlanDataGrid.ItemsSource = InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.Waypoints;
                });
            }

            Button highEndVectorsButton = mapPanel.FindControl("highEndVectorsButton") as Button;
            if (highEndVectorsButton != null)
            {
                highEndVectorsButton.Visibility = false;
                highEndVectorsButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
                {
                    RunwayDefinition runway = runwaysListbox.SelectedItem as RunwayDefinition;
                    AirportDefinition airport = map.SelectedItem as AirportDefinition;
                    InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.VectorsToFinal(airport, runway, RunwayEnd.High);
                    flightPlanDataGrid.ItemsSource = InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.Waypoints;
                });
            }

            runwaysListbox = mapPanel.FindControl("runwaysListbox") as ListBox;
            runwaysListbox.RenderingItem += new RenderingItemDelegate(runwaysListbox_RenderingItem);
            runwaysListbox.ItemHeight = UIUtils.ScaleForCurrentResolution(35);
            runwaysListbox.SelectedIndexChanged += new EventHandler((object param0, EventArgs param1) =>
            {
            });
            runwaysGrid = mapPanel.FindControl("runwaysGrid") as Grid;

            Grid fplLegGrid = mapPanel.FindControl("flightplanLegGrid") as Grid;
            // The leg grid binds to the flight plan object itself rather than to a single
            // waypoint.
            fplLegGrid.DataContext = InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan;

            Button directToButton = mapPanel.FindControl("directToButton") as Button;
            directToButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                // With nothing selected on the map, no direct-to is made, but the data grid is
                // still handed the waypoint list again.
                if (map.SelectedItem != null)
                {
                    InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.DirectTo(Waypoint.Create(map.SelectedItem));
                }
                flightPlanDataGrid.ItemsSource = InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.Waypoints;
            });

            Button addToFplButton = mapPanel.FindControl("addToFlightPlanButton") as Button;
            addToFplButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                // Adding a waypoint also switches the right-hand page to the flight plan, so the
                // user sees the new entry.
                if (map.SelectedItem != null)
                {
                    FlightPlan fpl = InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan;
                    fpl.AddWaypoint(Waypoint.Create(map.SelectedItem));
                    flightPlanDataGrid.ItemsSource = InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.Waypoints;
                    CurrentMFDPage = MFDPage.FlightPlan;
                }
            });
            
            mfdPanel.AddChild(mapPanel);
            
            mainButtonsGrid = CreateGrid();

            Button mapButton1 = new Button();
            mapButton1.Text = "MAP";
            // Opening the map hides the instrument panel and disables the joystick area. Pushing
            // the map row then makes SetCurrentGrid turn CanShowControls off, which hides the
            // on-screen flight controls while the map is up.
            mapButton1.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                mfdPanel.Visibility = true;
                // Showing the panel shows all its children: the current page's grid alone stays.
                UpdateMFDPage();
                pfdPanel.Visibility = false;
                joystickPanningArea.Enabled = false;
                this.Push(mapButtonsGrid);
            });
            mainButtonsGrid.AddChild(0, 0, mapButton1);

            Button autopilotButton1 = new Button();
            autopilotButton1.Text = "AUTOPILOT";
            autopilotButton1.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                this.Push(autopilotGrid1);
            });
            // The autopilot entry is added only for aircraft that have an autopilot; otherwise
            // column 1 of the main row stays empty.
            if (InfiniteRunwayCore.Instance.Aircraft.Configuration.HasAutopilot)
            {
                mainButtonsGrid.AddChild(1, 0, autopilotButton1);
            }

            showFlightParametersButtton = new Button();
            showFlightParametersButtton.Text = "HUD";
            // Seeded from ShowFlightParameters, which is true at this point. Later, ToggleHUD
            // changes the button's label through the declutter levels.
            showFlightParametersButtton.Checked = ShowFlightParameters;
            showFlightParametersButtton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
                {
                    ToggleHUD();
                });
            
            mainButtonsGrid.AddChild(2, 0, showFlightParametersButtton);

            insetMapButton = new Button() { Text = "INSET" };
            insetMapButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                // INSET opens the inset row, whose SHOW, VORS, AIRWAYS and DIRECT TO buttons act
                // on the small map inside the instrument panel.
                this.Push(insetGrid);
            });
            
            mainButtonsGrid.AddChild(3, 0, insetMapButton);

            Button saveScreenshotButton = new Button() { Text = "SCREENSHOT" };
            saveScreenshotButton.ButtonClicked += new EventHandler((param0, param1) =>
                {
                    InfiniteRunwayGame.Instance.Screenshot();
                });

            // Every row except the main one starts hidden. SetCurrentGrid makes a row visible when
            // it is pushed and hides the one it replaces.
            autopilotGrid1 = CreateGrid();
            autopilotGrid1.Visibility = false;
            autopilotGrid2 = CreateGrid();
            autopilotGrid2.Visibility = false;

            // AUTOPILOT GRID 1
            Button backButton1 = this.CreateBackButton();
            // Column 0 of each secondary row holds a BACK button, which pops back to the previous
            // row.
            autopilotGrid1.AddChild(0, 0, backButton1);

            altButton = new Button();
            altButton.Text = "ALT";
            altButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                // ALT toggles altitude hold and seeds a target only when the target is still 0.
                // Any earlier target is kept on later toggles, whether the mode is being enabled
                // or disabled.
                SimInterface.Instance.Aircraft.Systems.Autopilot.EnableAltitude = !SimInterface.Instance.Aircraft.Systems.Autopilot.EnableAltitude;
                altButton.Checked = SimInterface.Instance.Aircraft.Systems.Autopilot.EnableAltitude;
                if (SimInterface.Instance.Aircraft.Systems.Autopilot.TargetAltitude == 0)
                {
                    SimInterface.Instance.Aircraft.Systems.Autopilot.TargetAltitude = SimInterface.Instance.Aircraft.State.AltitudeMSL;
                }
            
            });
            autopilotGrid1.AddChild(1, 0, altButton);

            Button altMinusButton = new Button();
            altMinusButton.Text = "ALT-";
            altMinusButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                DecreaseAutopilotAltitude();
            });
            autopilotGrid1.AddChild(2, 0, altMinusButton);

            Button altPlusButton = new Button();
            altPlusButton.Text = "ALT+";
            altPlusButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                IncreaseAutopilotAltitude();
            });
            autopilotGrid1.AddChild(3, 0, altPlusButton);
            
            hdgButton = new Button();
            hdgButton.Text = "HDG";
            hdgButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                SimInterface.Instance.Aircraft.Systems.Autopilot.EnableHeading = !SimInterface.Instance.Aircraft.Systems.Autopilot.EnableHeading;
                hdgButton.Checked = SimInterface.Instance.Aircraft.Systems.Autopilot.EnableHeading;
                // Unlike ALT, HDG takes the current magnetic heading as its target each time it is
                // enabled, so the aircraft keeps its present heading.
                if (SimInterface.Instance.Aircraft.Systems.Autopilot.EnableHeading)
                {
                    SimInterface.Instance.Aircraft.Systems.Autopilot.TargetHeading = SimInterface.Instance.Aircraft.State.HeadingMagnetic;
                }
            });
            autopilotGrid1.AddChild(4, 0, hdgButton);

            Button hdgPlusButton = new Button();
            hdgPlusButton.Text = "HDG+";
            hdgPlusButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                IncreaseAutopilotHeading();
            });
            // HDG+ sits in column 6 and HDG- in column 5, so in the row the minus button comes
            // before the plus button even though HDG+ is added first.
            autopilotGrid1.AddChild(6, 0, hdgPlusButton);

            Button hdgMinusButton = new Button();
            hdgMinusButton.Text = "HDG-";
            hdgMinusButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
                {
                    DecreaseAutopilotHeading();
                });
            autopilotGrid1.AddChild(5, 0, hdgMinusButton);

            Button moreButton1 = new Button() { Text = "MORE" };
            moreButton1.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                Push(autopilotGrid2);
            });
            autopilotGrid1.AddChild(7, 0, moreButton1);
            
            // AUTOPILOT GRID 2
            Button backButton2 = this.CreateBackButton();
            autopilotGrid2.AddChild(0, 0, backButton2);

            speedButton = new Button();
            speedButton.Text = "SPEED";
            speedButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                // When no target speed is set, it is seeded from the indicated airspeed rounded
                // down: 142.7 kts becomes 142.
                SimInterface.Instance.Aircraft.Systems.Autopilot.EnableSpeed = !SimInterface.Instance.Aircraft.Systems.Autopilot.EnableSpeed;
                speedButton.Checked = SimInterface.Instance.Aircraft.Systems.Autopilot.EnableSpeed;
                if (SimInterface.Instance.Aircraft.Systems.Autopilot.TargetSpeed == 0)
                {
                    SimInterface.Instance.Aircraft.Systems.Autopilot.TargetSpeed = (float)Math.Floor(SimInterface.Instance.Aircraft.State.IndicatedAirspeedKts);
                }
            });
            autopilotGrid2.AddChild(4, 0, speedButton);

            Button speedMinusButton = new Button();
            speedMinusButton.Text = "SPEED-";
            speedMinusButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
           {
               this.DecreaseAutopilotSpeed();
           });
            autopilotGrid2.AddChild(5, 0, speedMinusButton);

            Button speedPlusButton = new Button();
            speedPlusButton.Text = "SPEED+";
            speedPlusButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                IncreaseAutopilotSpeed();
            });
            autopilotGrid2.AddChild(6, 0, speedPlusButton);

            vsButton = new Button();
            vsButton.Text = "VS";
            vsButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                SimInterface.Instance.Aircraft.Systems.Autopilot.EnableClimbRate = !SimInterface.Instance.Aircraft.Systems.Autopilot.EnableClimbRate;
                vsButton.Checked = SimInterface.Instance.Aircraft.Systems.Autopilot.EnableClimbRate;
                if (SimInterface.Instance.Aircraft.Systems.Autopilot.TargetClimbRate == 0)
                {
                    // When no target climb rate is set, it is seeded from the current vertical
                    // speed converted from m/s to ft/min: 5 m/s gives about 984 ft/min.
                    SimInterface.Instance.Aircraft.Systems.Autopilot.TargetClimbRate = FlightSimUtils.ConvertMetersPerSecToFeetPerMinutes(SimInterface.Instance.Aircraft.State.VerticalSpeed);
                }
            });
            autopilotGrid2.AddChild(1, 0, vsButton);

            Button vsMinusButton = new Button();
            vsMinusButton.Text = "VS-";
            vsMinusButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                // VS- steps through DecreaseAutopilotClimbRate, which uses steps of 100, 500 or
                // 1000 ft/min.
                DecreaseAutopilotClimbRate();
            });
            autopilotGrid2.AddChild(2, 0, vsMinusButton);

            Button vsPlusButton = new Button();
            vsPlusButton.Text = "VS+";
            vsPlusButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                // VS+ steps through IncreaseAutopilotVerticalSpeed, which keeps its own press
                // counter with steps of 100 or 500 ft/min.
                IncreaseAutopilotVerticalSpeed();
            });
            autopilotGrid2.AddChild(3, 0, vsPlusButton);

            // DEBUG GRID
            debugGrid1 = CreateGrid();
            debugGrid2 = CreateGrid();
            debugGrid1.Visibility = false;
            debugGrid2.Visibility = false;

            Button backButton3 = this.CreateBackButton();
            debugGrid1.AddChild(0, 0, backButton3);

            // Resolved once here and captured by the debug reset handlers below.
            UserAircraft aircraft = SimInterface.Instance.Aircraft as UserAircraft;

            float resetAlt = 30000f;
            Button altTestButton = new Button() { Text = (resetAlt.ToString() + "ft") };
            altTestButton.ButtonClicked += new EventHandler((param0, param1) =>
                {
                    var vec = SimInterface.Instance.Aircraft.State.Position;
                    // The reset keeps the current X and Z, sets the height to 30000 ft converted
                    // to meters, points the aircraft along -Z, and gives it 1.35 times the cruise
                    // reset speed. The autopilot target is set to the same 30000 ft.
                    aircraft.AircraftPhysics.ResetPosition(new Vector3(vec.X, FlightSimUtils.ConvertFeetToMeters(resetAlt), vec.Z),
                        new Vector3(0, 0, -1), FlightSimUtils.ConvertKnotsToMetersPerSecond(UserAircraft.Instance.Configuration.CruiseResetSpeed * 1.35f));

                    SimInterface.Instance.Aircraft.Systems.Autopilot.TargetAltitude = resetAlt;
                });
            debugGrid1.AddChild(1, 0, altTestButton);

            Button altPlus1000Button = new Button() { Text = "+1000ft" };
            altPlus1000Button.ButtonClicked += new EventHandler((param0, param1) =>
            {
                var vec = SimInterface.Instance.Aircraft.State.Position;
                // Adds 1000 ft to the position's Y, treated as meters, and converts the result
                // back to feet for the target. For example, Y = 1000 m becomes 1304.8 m, giving a
                // target of about 4281 ft.
                float alt = vec.Y + FlightSimUtils.ConvertFeetToMeters(1000f);
                aircraft.AircraftPhysics.ResetPosition(new Vector3(vec.X, alt, vec.Z),
                    new Vector3(0, 0, -1), FlightSimUtils.ConvertKnotsToMetersPerSecond(UserAircraft.Instance.Configuration.CruiseResetSpeed));
                SimInterface.Instance.Aircraft.Systems.Autopilot.TargetAltitude = FlightSimUtils.ConvertMetersToFeet(alt);
            });
            debugGrid1.AddChild(2, 0, altPlus1000Button);
            
            Button alt1000Button = new Button() { Text = "1000ft" };
            alt1000Button.ButtonClicked += new EventHandler((param0, param1) =>
            {
                var vec = SimInterface.Instance.Aircraft.State.Position;
                // The reset moves the aircraft to exactly 1000 ft, whatever its current height, at
                // plain cruise reset speed.
                aircraft.AircraftPhysics.ResetPosition(new Vector3(vec.X, FlightSimUtils.ConvertFeetToMeters(1000f), vec.Z),
                    new Vector3(0, 0, -1), FlightSimUtils.ConvertKnotsToMetersPerSecond(UserAircraft.Instance.Configuration.CruiseResetSpeed));

                SimInterface.Instance.Aircraft.Systems.Autopilot.TargetAltitude = 1000;
            });
            debugGrid1.AddChild(3, 0, alt1000Button);

            Button arptButton = new Button() { Text = "ARPT RENDER" };
            arptButton.ButtonClicked += new EventHandler((param0, param1) =>
            {
                InfiniteRunwayCore.Instance.AirportManager.Visible = !InfiniteRunwayCore.Instance.AirportManager.Visible;
            });
            debugGrid1.AddChild(4, 0, arptButton);

            Button tmpButton = new Button() { Text = "PHYS RD" };
            tmpButton.ButtonClicked += new EventHandler((param0, param1) =>
            {
                InfiniteRunwayCore.Instance.Aircraft.EnablePhysicsRendering = !InfiniteRunwayCore.Instance.Aircraft.EnablePhysicsRendering;
                tmpButton.Checked = InfiniteRunwayCore.Instance.Aircraft.EnablePhysicsRendering;
            });
            debugGrid1.AddChild(5, 0, tmpButton);

            Button earthButton = new Button() { Text = "Earth" };
            earthButton.ButtonClicked += new EventHandler((param0, param1) =>
            {
                InfiniteRunwayCore.Instance.Earth.ShowTerrain = !InfiniteRunwayCore.Instance.Earth.ShowTerrain;
            });
            debugGrid1.AddChild(6, 0, earthButton);

            Button moreButton2 = new Button() { Text = "MORE" };
            moreButton2.ButtonClicked += new EventHandler((param0, param1) =>
                {
                    Push(debugGrid2);
                });
            debugGrid1.AddChild(7, 0, moreButton2);

            backButton3 = this.CreateBackButton();
            debugGrid2.AddChild(0, 0, backButton3);

            Button infoButton = new Button() { Text = "INFO" };
            infoButton.ButtonClicked += new EventHandler((param0, param1) =>
            {
                InfiniteRunwayCore.Instance.ShowDebug = !InfiniteRunwayCore.Instance.ShowDebug;
                infoButton.Checked = InfiniteRunwayCore.Instance.ShowDebug;
            });
            debugGrid2.AddChild(2, 0, infoButton);

            Button weightButton = new Button() { Text = "Weight" };
            weightButton.ButtonClicked += new EventHandler((param0, param1) =>
                {
                    WindowContainer.Instance.Navigate(new WeightAndBalancePage());
                });
            debugGrid2.AddChild(3, 0, weightButton);


            Button nextCameraDebugButton = new Button() { Text = "CAM+" };
            nextCameraDebugButton.ButtonClicked += new EventHandler((param0, param1) =>
                {
                    InfiniteRunwayCore.Instance.NextCamera();
                });
            debugGrid2.AddChild(4, 0, nextCameraDebugButton);
            Button skipButton = new Button() { Text = "SKIP" };
            skipButton.ButtonClicked += new EventHandler((param0, param1) =>
            {
                ScriptManager.Script.SkipCurrentScriptAction();
            });
            debugGrid2.AddChild(5, 0, skipButton);
            
            Button liveryTestButton = new Button() { Text = "LIVERIES" };
            liveryTestButton.ButtonClicked += new EventHandler((param0, param1) =>
            {
                // Steps to the livery after the current one and wraps to the first after the last.
                // If the current ID is not found, IndexOf returns -1, so index + 1 is 0 and the
                // first livery is applied.
                LiveryDefinition current = UserAircraft.Instance.AircraftDataModel.Liveries.Where((x) => x.ID == UserAircraft.Instance.CurrentLiveryID).FirstOrDefault();
                int index = UserAircraft.Instance.AircraftDataModel.Liveries.ToList().IndexOf(current);
                if (index + 1 < UserAircraft.Instance.AircraftDataModel.Liveries.Count())
                {
                    current = UserAircraft.Instance.AircraftDataModel.Liveries.ToArray()[index + 1];
                    UserAircraft.Instance.ApplyLivery(UserAircraft.Instance.AircraftDataModel, current.ID);
                }
                else
                {
                    current = UserAircraft.Instance.AircraftDataModel.Liveries.ToArray()[0];
                    UserAircraft.Instance.ApplyLivery(UserAircraft.Instance.AircraftDataModel, current.ID);
                }

                // A screenshot is then saved with a name built from the model's name and the
                // livery's texture prefix, for example Name_Prefix.jpg.
                InfiniteRunwayGame.Instance.Screenshot(string.Format("{0}_{1}.jpg", UserAircraft.Instance.AircraftDataModel.Name, current.TexturePrefix));
            });
            debugGrid2.AddChild(6, 0, liveryTestButton);



            // INSET GRID
            insetGrid = CreateGrid();
            // The inset row only toggles the small map's layers and its direct-to; that map itself
            // lives in the HUD page loaded into the instrument panel.
            insetGrid.Visibility = false;

            Button insetGridBackButton = this.CreateBackButton();
            insetGrid.AddChild(0, 0, insetGridBackButton);

            insetMap = hudPanel.FindControl("insetMap") as MapControl;
            // Navaids start hidden on the inset, which is why its VORS button starts unchecked.
            insetMap.RangeMultiplier = 0.1f;
            insetMap.ShowNavaids = false;

            insetUiGrid = hudPanel.FindControl("insetGrid") as Grid;
            insetUiGrid.DataContext = InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan;

            Button navaidsButton = new Button();
            // Kept in a field so that the ShowInset setter can hide this inset-only button along
            // with the inset.
            insetNavaidsButton = navaidsButton;
            navaidsButton.Text = "VORS";
            navaidsButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                insetMap.ShowNavaids = !insetMap.ShowNavaids;
                navaidsButton.Checked = insetMap.ShowNavaids;
            });
            navaidsButton.Checked = insetMap.ShowNavaids;
            insetGrid.AddChild(2, 0, navaidsButton);

            Button navDataButton = new Button();
            navDataButton.Text = "AIRWAYS";
            navDataButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                // AIRWAYS flips airways and fixes independently; the button's checked state
                // follows airways alone.
                insetMap.ShowAirways = !insetMap.ShowAirways;
                insetMap.ShowFixes = !insetMap.ShowFixes;
                navDataButton.Checked = insetMap.ShowAirways;
            });
            navDataButton.Checked = insetMap.ShowAirways;
            insetGrid.AddChild(3, 0, navDataButton);

            insetMapDirectToButton = new Button();
            insetMapDirectToButton.Text = "DIRECT TO";
            insetMapDirectToButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                if (insetMap.SelectedItem != null)
                {
                    // With an empty flight plan, direct-to is applied at once. Otherwise the user
                    // is asked to confirm, because DirectTo on a non-empty plan discards it.
                    if (InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.Waypoints.Any() == false)
                    {
                        InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.DirectTo(Waypoint.Create(insetMap.SelectedItem));
                    }
                    else
                    {
                        string result = "Delete Current Flight Plan?";
                        string caption = "RenleLix";
                        ModalAlert.ShowModal(ModalAlert.Types.OkCancelButtons, caption, result, (ModalAlert.ModalAlertResult res) => 
                            {
                                if (res == ModalAlert.ModalAlertResult.Ok)
                                {
                                    InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.DirectTo(Waypoint.Create(insetMap.SelectedItem));
                                }
                            });
                    }
                }
            });
            insetMap.SelectedItemChanged += new EventHandler((param0, param1) =>
                {
                    // DIRECT TO is usable only while something is selected on the inset map. It
                    // starts disabled because nothing is selected at construction.
                    insetMapDirectToButton.Enabled = (insetMap.SelectedItem != null);
                });
            insetMapDirectToButton.Enabled = false;
            insetGrid.AddChild(7, 0, insetMapDirectToButton);

            showInsetButton = new Button();
            showInsetButton.Text = "SHOW";
            showInsetButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                ShowInset = !ShowInset;
            });
            // Starts checked to match showInset's initial true; the ShowInset setter keeps the two
            // in step from then on.
            showInsetButton.Checked = true;
            insetGrid.AddChild(1, 0, showInsetButton);



            mapButtonsGrid = CreateGrid();

            Button backButton4 = this.CreateBackButton();
            // This back button carries two handlers: the pop added by CreateBackButton, and this
            // one, which closes the map. The instrument panel returns only if flight parameters
            // are on and the current camera allows a HUD.
            backButton4.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                mfdPanel.Visibility = false;
                if (this.ShowFlightParameters && InfiniteRunwayCore.Instance.CurrentCamera.CanShowHud)
                {
                    pfdPanel.Visibility = true;
                }
                    
                joystickPanningArea.Enabled = true;
            });
            mapButtonsGrid.AddChild(0, 0, backButton4);

            flightPlanButton.Text = "FPL";
            flightPlanButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                CurrentMFDPage = MFDPage.FlightPlan;
            });
            // Before the constructor's final CurrentMFDPage assignment, the page is the enum's
            // default value; UpdateMFDPage corrects both buttons once that assignment runs.
            flightPlanButton.Checked = (CurrentMFDPage == MFDPage.FlightPlan);
            mapButtonsGrid.AddChild(1, 0, flightPlanButton);

            wayPointButton.Text = "WPT";
            wayPointButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                CurrentMFDPage = MFDPage.WayPointInfo;
            });
            wayPointButton.Checked = CurrentMFDPage == MFDPage.WayPointInfo;
            mapButtonsGrid.AddChild(2, 0, wayPointButton);

            // This is the field for the main map's VORS button, which is separate from the local
            // navaidsButton used by the inset row above.
            this.navaidsButton = new Button();
            this.navaidsButton.Text = "VORS";
            this.navaidsButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                map.ShowNavaids = !map.ShowNavaids;
                this.navaidsButton.Checked = map.ShowNavaids;
            });
            this.navaidsButton.Checked = map.ShowNavaids;
            mapButtonsGrid.AddChild(3, 0, this.navaidsButton);

            Button navDataButton2 = new Button();
            navDataButton2.Text = "AIRWAYS";
            navDataButton2.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                map.ShowAirways = !map.ShowAirways;
                map.ShowFixes = !map.ShowFixes;
                navDataButton2.Checked = map.ShowAirways;
            });
            navDataButton2.Checked = map.ShowAirways;
            mapButtonsGrid.AddChild(4, 0, navDataButton2);

            mapButtonsGrid.Visibility = false;
            
            // Every button row lives on this one canvas. ExitReplayMode walks its children to show
            // only the current row again.
            buttonsCanvas = new Canvas();
            buttonsCanvas.Bounds = new Rectangle(0, 0, 800, 480);
            buttonsCanvas.AddChild(mapButtonsGrid);
            buttonsCanvas.AddChild(mainButtonsGrid);
            buttonsCanvas.AddChild(autopilotGrid1);
            buttonsCanvas.AddChild(autopilotGrid2);
            buttonsCanvas.AddChild(debugGrid1);
            buttonsCanvas.AddChild(debugGrid2);
            buttonsCanvas.AddChild(insetGrid);
            WindowContainer.Instance.CurrentPage.UIManager.AddChild(buttonsCanvas);

            // The main row becomes the bottom of the stack. Because Push goes through the
            // dispatcher, it becomes visible only when the queued action runs.
            this.Push(mainButtonsGrid);

            #region REPLAY
            // Switching between record and replay shows and hides the replay panel and the soft
            // buttons; see ReplayManager_PlayStateChanged.
            InfiniteRunwayCore.Instance.ReplayManager.PlayStateChanged += new EventHandler(ReplayManager_PlayStateChanged);

            replayPanel = XamlLoader.LoadPage("UI/Pages/ReplayPage.xml");
            replayPanel.Visibility = false;

            SimpleSlider replaySlider = replayPanel.FindControl("replaySlider") as SimpleSlider;
            replaySlider.Minimum = 0f;
            replaySlider.Maximum = 1f;
            replaySlider.TouchBoundsOffsetX = 10;
            replaySlider.TouchBoundsOffsetX = 10;
            replaySlider.Text = "Seek";
            replaySlider.LargeTrack = true;
            replaySlider.SliderThumb = InfiniteRunwayGame.Instance.Content.Load<Texture2D>("UI/Thumb_50x50");
            // The seek slider runs from 0 to 1 and binds to the replay manager's
            // ProgressPercentage, so its thumb tracks playback progress.
            replaySlider.SetBinding(InfiniteRunwayCore.Instance.ReplayManager, "ProgressPercentage");

            Button quitReplayButton = replayPanel.FindControl("quitReplayButton") as Button;
            quitReplayButton.ButtonClicked += new EventHandler((param0, param1) =>
            {
                this.ExitReplayMode();
            });

            Button exitReplayButton = replayPanel.FindControl("menuButton") as Button;
            exitReplayButton.Text = "Exit";
            exitReplayButton.ButtonClicked += new EventHandler((param0, param1) =>
            {
                // Exit first moves the replay to its end and then leaves replay mode, whereas Quit
                // leaves replay mode from wherever playback is.
                InfiniteRunwayCore.Instance.ReplayManager.SetProgress(1f, true);
                this.ExitReplayMode();
            });

            Button playStopButton = replayPanel.FindControl("playStopButton") as Button;
            playStopButton.Text = "Pause";
            playStopButton.ButtonClicked += new EventHandler((param0, param1) =>
                {
                    // While paused, a replay sitting exactly at its end restarts from 0; anywhere
                    // else it resumes. While playing, the button pauses.
                    if (InfiniteRunwayCore.Instance.ReplayManager.IsPaused)
                    {
                        if (InfiniteRunwayCore.Instance.ReplayManager.ProgressPercentage == 1f)
                        {
                            InfiniteRunwayCore.Instance.ReplayManager.Play(0f);
                        }
                        else
                        {
                            InfiniteRunwayCore.Instance.ReplayManager.ResumePlay();
                        }
                    }
                    else
                    {
                        InfiniteRunwayCore.Instance.ReplayManager.Pause();
                    }
                });
            // The label follows the manager's playback events rather than the click handler, so it
            // also stays right when playback is paused or resumed elsewhere.
            InfiniteRunwayCore.Instance.ReplayManager.PlaybackStateChanged += new EventHandler((param0, param1) =>
                {
                    if (InfiniteRunwayCore.Instance.ReplayManager.IsPaused)
                    {
                        playStopButton.Text = "Play";
                    }
                    else
                    {
                        playStopButton.Text = "Pause";
                    }
                });

            Button slowButtonButton = replayPanel.FindControl("slowButton") as Button;
            slowButtonButton.ButtonClicked += new EventHandler((param0, param1) =>
                {
                    InfiniteRunwayCore.Instance.ReplayManager.DecreaseReplaySpeed();
                });

            Button fastButtonButton = replayPanel.FindControl("fastButton") as Button;
            fastButtonButton.ButtonClicked += new EventHandler((param0, param1) =>
                {
                    InfiniteRunwayCore.Instance.ReplayManager.IncreaseReplaySpeed();
                });
            
            replayStatusTextBlock = replayPanel.FindControl("replayStatusTextBlock") as TextBlock;

            replayTuneSlider = replayPanel.FindControl("tuneSlider") as MiddleSnapSlider;
            replayTuneSlider.Orientation = SliderOrientation.Horizontal;
            replayTuneSlider.Minimum = -1;
            // The jog slider runs from -1 to 1 with 0 in the middle; Update turns its value into
            // the replay's seek speed. Moving it while paused resumes playback.
            replayTuneSlider.Maximum = 1f;
            replayTuneSlider.Value = 0;
            replayTuneSlider.TouchBoundsOffsetX = 30;
            replayTuneSlider.Orientation = SliderOrientation.Vertical;
            replayTuneSlider.Text = "Jog";
            replayTuneSlider.LargeTrack = true;
            replayTuneSlider.SliderThumb = InfiniteRunwayGame.Instance.Content.Load<Texture2D>("UI/Thumb_50x50");
            replayTuneSlider.SliderPositionChanged += new EventHandler<SliderPositionChangedEventArgs>((param0, param1) =>
                {
                    if(InfiniteRunwayCore.Instance.ReplayManager.IsPaused)
                    {
                        InfiniteRunwayCore.Instance.ReplayManager.ResumePlay();
                    }
                });
            
            WindowContainer.Instance.CurrentPage.UIManager.AddChild(replayPanel);
            #endregion
            
            // The in-game menu page supplies the menu row, the camera row and the on-screen flight
            // controls wired below.
            controlsPanel = XamlLoader.LoadPage("UI/Pages/InGameMenuPage.xml");
            buttonsGrid = (UIControl)controlsPanel.FindControl("inGameMenuGrid");
            cameraButtonGrid = (UIControl)controlsPanel.FindControl("cameraGrid");
            
            WindowContainer.Instance.CurrentPage.UIManager.AddChild(controlsPanel);

            int width = InfiniteRunwayGame.Instance.Graphics.PreferredBackBufferWidth;
            int height = InfiniteRunwayGame.Instance.Graphics.PreferredBackBufferHeight;
            // The joystick area covers the whole back buffer and starts enabled.
            joystickPanningArea.Bounds = new Rectangle(0, 0, width, height);
            joystickPanningArea.Enabled = true;
            joystickPanningArea.Visibility = true;
            WindowContainer.Instance.CurrentPage.UIManager.AddChild(joystickPanningArea);

            UIControl powerOffTextBlock = controlsPanel.FindControl("powerTextBlock");
            // The power label and the reverse-thrust button are shown only for aircraft with
            // engines; reverse thrust also needs the aircraft to have reverse thrust.
            powerOffTextBlock.Visibility = InfiniteRunwayCore.Instance.Aircraft.Systems.Engines.Any();

            reverseThrustButton = controlsPanel.FindControl("reverseThrustButton") as CheckBox;
            reverseThrustButton.Visibility = InfiniteRunwayCore.Instance.Aircraft.Systems.Engines.Any();
            if (InfiniteRunwayCore.Instance.Aircraft.Systems.Engines.Any())
            {
                reverseThrustButton.Visibility = InfiniteRunwayCore.Instance.Aircraft.Systems.HasReverseThrust;
            }
            reverseThrustButton.ButtonClicked += new EventHandler((param0, param1) =>
            {
                InfiniteRunwayCore.Instance.Aircraft.SetReverseState(reverseThrustButton.Checked, false);
            });

            throttleSlider = controlsPanel.FindControl("throttleSlider") as SimpleSlider;

            throttleSlider.TouchBoundsOffsetX = 30;
            throttleSlider.TouchBoundsOffsetY = 30;
            throttleSlider.Orientation = SliderOrientation.Vertical;
            // Slider values run from -1000 to 1000 and start at -1000. The handler negates the
            // value into the throttle override, so the starting slider value gives an override of
            // 1000. Update negates it back each frame to keep the two in step.
            throttleSlider.Minimum = -1000;
            throttleSlider.Maximum = 1000;
            throttleSlider.Value = -1000;
            throttleSlider.Visibility = InfiniteRunwayCore.Instance.Aircraft.Systems.Engines.Any();
            throttleSlider.SliderPositionChanged += new EventHandler<SliderPositionChangedEventArgs>((object sender, SliderPositionChangedEventArgs args) =>
            {
                SimInterface.Instance.InputService.FlightCommands.ThrottleAxis.OverrideValue = -(float)args.Value;

                // Reverse thrust is offered only when the first engine's throttle lever is below
                // 0.05. Moving the lever above that hides the button and switches reverse off.
                reverseThrustButton.Visibility = InfiniteRunwayCore.Instance.Aircraft.Systems.HasReverseThrust
                    && InfiniteRunwayCore.Instance.Aircraft.Systems.Engines.First().ThrottleLeverPosition < 0.05f;

                if (!reverseThrustButton.Visibility)
                {
                    InfiniteRunwayCore.Instance.Aircraft.SetReverseState(false, false);
                    reverseThrustButton.Checked = false;
                }
            });
            // Without engines, the throttle slider is removed from its parent altogether, not just
            // hidden.
            if (!InfiniteRunwayCore.Instance.Aircraft.Systems.Engines.Any())
            {
                throttleSlider.Parent.Children.Remove(throttleSlider);
            }

            rudderSlider = controlsPanel.FindControl("rudderSlider") as MiddleSnapSlider;
            rudderSlider.TouchBoundsOffsetX = 10;
            rudderSlider.TouchBoundsOffsetY = 10;
            rudderSlider.Orientation = SliderOrientation.Horizontal;
            rudderSlider.Minimum = -1000;
            rudderSlider.Maximum = 1000;
            rudderSlider.SliderPositionChanged += new EventHandler<SliderPositionChangedEventArgs>((object sender, SliderPositionChangedEventArgs args) =>
            {
                // The rudder value is negated and scaled by the sensitivity setting: 1.25 for
                // High, 0.75 for Low, 1 otherwise. A slider value of 400 on High gives a yaw
                // override of -500.
                float sensitivity = 1f;

                if (ApplicationSettings.Instance.ControlSensitivity == ControlSensitivity.High)
                {
                    sensitivity *= 1.25f;
                }
                if (ApplicationSettings.Instance.ControlSensitivity == ControlSensitivity.Low)
                {
                    sensitivity *= 0.75f;
                }

                SimInterface.Instance.InputService.FlightCommands.YawAxis.OverrideValue = -(float)args.Value * sensitivity;
            });

            // With the overrides set, the yaw and throttle axes take their value from these
            // sliders, and the elevator trim from the trim buttons, rather than from their normal
            // input source.
            SimInterface.Instance.InputService.FlightCommands.YawAxis.Override = true;

            SimInterface.Instance.InputService.FlightCommands.ThrottleAxis.Override = true;

            SimInterface.Instance.InputService.FlightCommands.ElevatorTrimAxis.Override = true;

            brakesButton = (CheckBox)controlsPanel.FindControl("brakesButton");
            brakesButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                InfiniteRunwayGame.Instance.CommandManager.BrakesCommand.Execute();
            });
            // Each flight-control checkbox starts from the aircraft's current state, and Update
            // keeps it in step each frame.
            brakesButton.Checked = Aircraft.IsBraking;

            spoilersButton = (CheckBox)controlsPanel.FindControl("spoilersButton");
            spoilersButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                InfiniteRunwayGame.Instance.CommandManager.Spoilers.Execute();
            });
            bool hasSpoilers = Aircraft.HasSpoilers;
            spoilersButton.Visibility = hasSpoilers;
            // Aircraft without spoilers lose the button from its parent rather than just hiding
            // it.
            if (hasSpoilers)
            {
                spoilersButton.Checked = Aircraft.State.Spoilers;
            }
            else
            {
                spoilersButton.Parent.Children.Remove(spoilersButton);
            }

            landingGearButton = (CheckBox)controlsPanel.FindControl("landingGearButton");
            landingGearButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                // On the ground the click re-checks the gear box and returns without running the
                // gear command, so the gear stays down.
                if (Aircraft.State.IsOnGround)
                {
                    landingGearButton.Checked = true;
                    return;
                }

                InfiniteRunwayGame.Instance.CommandManager.LandingGear.Execute();
            });

            if (Aircraft.Configuration.HasRetractibleGear)
            {
                // With retractable gear the box starts checked, as gear down; fixed gear hides the
                // button.
                landingGearButton.Checked = true;
            }
            else
            {
                landingGearButton.Visibility = false;
            }

            Button flapsUpButton = (Button)controlsPanel.FindControl("flapsUpButton");
            flapsUpButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                InfiniteRunwayGame.Instance.CommandManager.FlapsUp.Execute();
            });

            Button flapsDownButton = (Button)controlsPanel.FindControl("flapsDownButton");
            flapsDownButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                InfiniteRunwayGame.Instance.CommandManager.FlapsDown.Execute();
            });

            TextBlock flapsLabel = (TextBlock)controlsPanel.FindControl("flapsIndicatorLabel");
            // The flaps label shows the right flap's angle with no decimals: 15.4 displays as "15
            // Deg".
            flapsLabel.BindingStringFormat = "{0:#0} Deg";
            flapsLabel.ShowBackground = true;
            flapsLabel.SetBinding(Aircraft.ControlSurfaceManager.GetControlSurface(eSections.RightFlap), "AileronAngle");
            // Flap controls appear only when the aircraft has more than one flap state; with zero
            // or one state there is nothing to step between.
            if (SimInterface.Instance.Aircraft.Configuration.FlapsStates.Length <= 1)
            {
                flapsDownButton.Visibility = false;
                flapsUpButton.Visibility = false;
                flapsLabel.Visibility = false;
            }
            else
            {
                flapsDownButton.Visibility = true;
                flapsUpButton.Visibility = true;
                flapsLabel.Visibility = true;
            }

            Button trimUpButton = (Button)controlsPanel.FindControl("trimUpButton");
            trimUpButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                ControlSurface elevatorTrimSurface = Aircraft.ControlSurfaceManager.GetControlSurface(eSections.ElevatorTrim);
                // The trim axis value is scaled to a deflection as value × maxDeflection / 1000.
                // Each click moves the override by 50 until that deflection reaches the limit.
                // With a limit of 10, an axis of 950 gives 9.5, which is below 10, so the override
                // becomes 1000; at 10 further clicks do nothing.
                float elevatorTrimValue = (InputService.Instance.FlightCommands.ElevatorTrimAxis.Value * elevatorTrimSurface.Definition.MaxDeflection) / 1000;
                if (elevatorTrimValue < elevatorTrimSurface.Definition.MaxDeflection)
                {
                    InputService.Instance.FlightCommands.ElevatorTrimAxis.OverrideValue += 50f;
                }
            });

            Button trimDownButton = (Button)controlsPanel.FindControl("trimDownButton");
            trimDownButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                ControlSurface elevatorTrimSurface = Aircraft.ControlSurfaceManager.GetControlSurface(eSections.ElevatorTrim);
                float elevatorTrimValue = (InputService.Instance.FlightCommands.ElevatorTrimAxis.Value * elevatorTrimSurface.Definition.MaxDeflection) / 1000;
                // The mirror of trim up: the override drops by 50 while the scaled deflection is
                // still above -maxDeflection.
                if (elevatorTrimValue > -elevatorTrimSurface.Definition.MaxDeflection)
                {
                    InputService.Instance.FlightCommands.ElevatorTrimAxis.OverrideValue -= 50f;
                }
            });

            TextBlock trimLabel = (TextBlock)controlsPanel.FindControl("trimLabel");
            // The trim label shows one decimal, bound to the elevator-trim surface's AileronAngle
            // property.
            trimLabel.BindingStringFormat = "{0:#0.0}";
            trimLabel.ShowBackground = true;
            trimLabel.SetBinding(Aircraft.ControlSurfaceManager.GetControlSurface(eSections.ElevatorTrim), "AileronAngle");

            autopilotButton = controlsPanel.FindControl("autopilotButton") as Button;
            autopilotButton.Visibility = InfiniteRunwayCore.Instance.Aircraft.Configuration.HasAutopilot;
            autopilotButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                // The button turns the autopilot off or on and posts a three-second message. The
                // engage message includes the target climb rate, for example "AUTOPILOT ON - VS:
                // 500 ft/min". The check then reflects the autopilot's actual state after the
                // call.
                if (SimInterface.Instance.Aircraft.Systems.Autopilot.Enabled)
                {
                    SimInterface.Instance.Aircraft.Systems.Autopilot.Deactivate();
                    SystemMessaging.Send("AUTOPILOT DISENGAGED", TimeSpan.FromSeconds(3), MessageType.Warning);
                }
                else
                {
                    SimInterface.Instance.Aircraft.Systems.Autopilot.Activate();
                    SystemMessaging.Send(string.Format("AUTOPILOT ON - VS: {0:#0} ft/min", SimInterface.Instance.Aircraft.Systems.Autopilot.TargetClimbRate), TimeSpan.FromSeconds(3), MessageType.Information);
                }
                autopilotButton.Checked = SimInterface.Instance.Aircraft.Systems.Autopilot.Enabled;
            });

            nextSubCameraButton = controlsPanel.FindControl("nextSubCameraButton") as Button;
            // UpdateHudStatus replaces this placeholder label with the current camera's name.
            nextSubCameraButton.Text = "Camera";
            nextSubCameraButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                InfiniteRunwayCore.Instance.NextCamera();
            });

            Button previousSubCameraButton = controlsPanel.FindControl("previousSubCameraButton") as Button;
            // The previous-sub-camera button is optional in the page file and wired only when
            // present.
            if (previousSubCameraButton != null)
            {
                previousSubCameraButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
                {
                    InfiniteRunwayCore.Instance.PreviousCamera();
                });
            }

            Button nextCameraButton = controlsPanel.FindControl("nextCameraButton") as Button;
            nextCameraButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                InfiniteRunwayCore.Instance.NextCameraContainer();
            });

            Button previousCameraButton = controlsPanel.FindControl("previousCameraButton") as Button;
            previousCameraButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                InfiniteRunwayCore.Instance.PreviousCameraContainer();
            });

            Button menuButton = controlsPanel.FindControl("menuButton") as Button;
            menuButton.ButtonClicked += new EventHandler((object param0, EventArgs param1) =>
            {
                // The menu button toggles the core's pause flag rather than opening a page itself.
                InfiniteRunwayCore.Instance.IsPaused = !InfiniteRunwayCore.Instance.IsPaused;
            });

            Button replayButton = controlsPanel.FindControl("replayButton") as Button;
            replayButton.ButtonClicked += new EventHandler((param0, param1) =>
                {
                    this.EnterReplayMode();
                });
            // Replay is offered only when the current situation runs no script.
            replayButton.Visibility = InfiniteRunwayCore.Instance.CurrentSituation.Script == null;

            // Applies the current camera's HUD permission and sets the right-hand page once all
            // controls exist; the DeclutterLevel and page setters depend on them.
            UpdateHudStatus();
            CurrentMFDPage = MFDPage.FlightPlan;

            // The global ToggleHUD command is routed to this instance until Dispose replaces it
            // with an empty action.
            InfiniteRunwayGame.Instance.CommandManager.ToggleHUD.Executing = (parameters) => 
                {
                    ToggleHUD();
                };
        }

        /// <summary>
        /// Resets the aircraft to a fixed coordinate, converted to a world position by the Earth
        /// object, at 15000 ft, pointing along -Z at the cruise reset speed.
        /// </summary>
        private void GoToLocation()
        {
            Vector3 position = InfiniteRunwayCore.Instance.Earth.GetPosition(new Coordinate(-118.62529, 33.913734));
            Aircraft.AircraftPhysics.ResetPosition(new Vector3(position.X,
                FlightSimUtils.ConvertFeetToMeters(15000),
                position.Z), new Vector3(0f, 0f, -1f), FlightSimUtils.ConvertKnotsToMetersPerSecond(UserAircraft.Instance.Configuration.CruiseResetSpeed));
        }

        /// <summary>
        /// Each camera change re-applies the camera's HUD permission and the camera button's label.
        /// </summary>
        void Instance_CameraChanged(object sender, EventArgs e)
        {
            UpdateHudStatus();
        }

        void ReplayManager_PlayStateChanged(object sender, EventArgs e)
        {
            // Entering replay shows the replay panel and the camera row and hides the menu row and
            // soft buttons. Returning to record only hides the replay panel; ExitReplayMode
            // restores the buttons.
            if (InfiniteRunwayCore.Instance.ReplayManager.PlayState == PlayState.Replay)
            {
                replayPanel.Visibility = true;
                buttonsGrid.Visibility = false;
                buttonsCanvas.Visibility = false;
                cameraButtonGrid.Visibility = true;
            }
            else if (InfiniteRunwayCore.Instance.ReplayManager.PlayState == PlayState.Record)
            {
                replayPanel.Visibility = false;
            }
        }

        private void ExitReplayMode()
        {
            // The stop and the restoration of the buttons are queued through the dispatcher. Of
            // the rows on the canvas, only the one SetCurrentGrid last made current is shown
            // again.
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    InfiniteRunwayCore.Instance.ReplayManager.Stop();
                    // The flight's buttons come back with the flight: its menu, and of the button
                    // rows the current one.
                    buttonsGrid.Visibility = true;
                    buttonsCanvas.Visibility = true;
                    foreach (var grid in buttonsCanvas.Children)
                        grid.Visibility = grid == currentGrid;
                }), 200);
        }

        private void EnterReplayMode()
        {
            InfiniteRunwayCore.Instance.ReplayManager.Play(0);
        }

        private void ToggleHUD()
        {
            // Cycles None, One, Two and back to None; All is never reached from here. The setter
            // applies the visibility, and the label then reads HUD, HUD-1 or HUD-2.
            int state = (int)DeclutterLevel;
            state++;
            if (state > 2)
            {
                state = 0;
            }
            DeclutterLevel = (DeclutterLevel)state;

            if (DeclutterLevel == DeclutterLevel.None)
            {
                showFlightParametersButtton.Text = "HUD";
            }
            else if (declutterLevel == DeclutterLevel.One)
            {
                showFlightParametersButtton.Text = "HUD-1";
            }
            else if (declutterLevel == DeclutterLevel.Two)
            {
                showFlightParametersButtton.Text = "HUD-2";
            }
        }

        /// <summary>
        /// Builds a BACK button that pops to the previous row, but only while the button itself is
        /// visible. Callers may add further handlers, as the map's back button does.
        /// </summary>
        private Button CreateBackButton()
        {
            Button backButton = new Button();
            backButton.Text = "BACK";
            backButton.ButtonClicked += new EventHandler((object sender, EventArgs e) =>
            {
                Button s = sender as Button;
                if (s.Visibility)
                {
                    Pop();
                }
            });
            return backButton;
        }
            
            #region Autopilot Controls

        /// <summary>
        /// The heading press state: presses less than 0.5 s apart count as one run, and longer runs
        /// use bigger steps.
        /// </summary>
        private float lastHdgPressTime;
        private int hdgPressCount;
        private float hdgInterval = 1f;
        /// <summary>
        /// A gap of more than 0.5 s since the last press restarts the count. Presses 1 to 10 of a
        /// run step 1°, 11 to 15 step 5°, 16 to 20 step 10°, and 21 on step 20°.
        /// </summary>
        private void GetHDGInterval()
        {
            if (InfiniteRunwayGame.Instance.TotalGameTime - lastHdgPressTime > 0.5f)
            {
                hdgInterval = 0f;
                hdgPressCount = 0;
            }
            hdgPressCount++;
            lastHdgPressTime = InfiniteRunwayGame.Instance.TotalGameTime;
            if (hdgPressCount > 20)
            {
                hdgInterval = 20f;
            }
            else if (hdgPressCount > 15)
            {
                hdgInterval = 10f;
            }
            else if (hdgPressCount > 10)
            {
                hdgInterval = 5f;
            }
            else
            {
                hdgInterval = 1f;
            }
        }

        /// <summary>
        /// First rounds the target up to a multiple of the step, then subtracts the step, wrapping
        /// below 0. With 47 and a step of 5: 50, then 45. With 3 and a step of 5: 5, then 0. With 0
        /// and a step of 1: 0 - 1 is below 0, so the target becomes 359.
        /// </summary>
        private void DecreaseAutopilotHeading()
        {
            GetHDGInterval();
            if (SimInterface.Instance.Aircraft.Systems.Autopilot.TargetHeading % hdgInterval != 0)
            {
                SimInterface.Instance.Aircraft.Systems.Autopilot.TargetHeading = (float)Math.Ceiling(SimInterface.Instance.Aircraft.Systems.Autopilot.TargetHeading / hdgInterval) * hdgInterval;
            }
            if (SimInterface.Instance.Aircraft.Systems.Autopilot.TargetHeading - hdgInterval < 0)
            {
                SimInterface.Instance.Aircraft.Systems.Autopilot.TargetHeading = 360 - hdgInterval;
            }
            else
            {
                SimInterface.Instance.Aircraft.Systems.Autopilot.TargetHeading -= hdgInterval;
            }
        }

        /// <summary>
        /// Rounds the target up to a multiple of the step, then adds the step, with no wrap at 360.
        /// With 47 and a step of 5 the target becomes 50 and then 55.
        /// </summary>
        private void IncreaseAutopilotHeading()
        {
            GetHDGInterval();
            if (SimInterface.Instance.Aircraft.Systems.Autopilot.TargetHeading % hdgInterval != 0)
            {
                SimInterface.Instance.Aircraft.Systems.Autopilot.TargetHeading = (float)Math.Ceiling(SimInterface.Instance.Aircraft.Systems.Autopilot.TargetHeading / hdgInterval) * hdgInterval;
            }
            SimInterface.Instance.Aircraft.Systems.Autopilot.TargetHeading += hdgInterval;
        }

        private float lastAltPressTime;
        private int altPressCount;
        private float altInterval = 1f;
        /// <summary>
        /// Altitude steps by run length: 100 ft for presses 1 to 10, 500 for 11 to 15, 1000 for 16
        /// to 20, and 2000 from 21 on. A pause of more than 0.5 s restarts the run.
        /// </summary>
        private void GetALTInterval()
        {
            if (InfiniteRunwayGame.Instance.TotalGameTime - lastAltPressTime > 0.5f)
            {
                altInterval = 0f;
                altPressCount = 0;
            }
            altPressCount++;
            lastAltPressTime = InfiniteRunwayGame.Instance.TotalGameTime;
            if (altPressCount > 20)
            {
                altInterval = 2000f;
            }
            else if (altPressCount > 15)
            {
                altInterval = 1000f;
            }
            else if (altPressCount > 10)
            {
                altInterval = 500f;
            }
            else
            {
                altInterval = 100f;
            }
        }

        /// <summary>
        /// Rounds up and then subtracts, so an unaligned target drops to the next multiple below
        /// it: 1250 with a 100 step becomes 1300 and then 1200. An aligned 1200 becomes 1100.
        /// </summary>
        private void DecreaseAutopilotAltitude()
        {
            GetALTInterval();
            if (SimInterface.Instance.Aircraft.Systems.Autopilot.TargetAltitude % altInterval != 0)
            {
                SimInterface.Instance.Aircraft.Systems.Autopilot.TargetAltitude = (float)Math.Ceiling(SimInterface.Instance.Aircraft.Systems.Autopilot.TargetAltitude / altInterval) * altInterval;
            }
            SimInterface.Instance.Aircraft.Systems.Autopilot.TargetAltitude -= altInterval;
        }

        /// <summary>
        /// Rounds down and then adds, so an unaligned target rises to the next multiple above it:
        /// 1250 with a 100 step becomes 1200 and then 1300.
        /// </summary>
        private void IncreaseAutopilotAltitude()
        {
            GetALTInterval();
            if (SimInterface.Instance.Aircraft.Systems.Autopilot.TargetAltitude % altInterval != 0)
            {
                SimInterface.Instance.Aircraft.Systems.Autopilot.TargetAltitude = (float)Math.Floor(SimInterface.Instance.Aircraft.Systems.Autopilot.TargetAltitude / altInterval) * altInterval;
            }
            SimInterface.Instance.Aircraft.Systems.Autopilot.TargetAltitude += altInterval;
        }

        private float lastVsPressTime;
        private int vsPressCount;
        private float vsInterval = 1f;
        /// <summary>
        /// Climb-rate steps: 100 ft/min for presses 1 to 10, 500 for 11 to 15, 1000 from 16 on.
        /// Presses more than 0.5 s apart restart the run.
        /// </summary>
        private void GetVSInterval()
        {
            if (InfiniteRunwayGame.Instance.TotalGameTime - lastVsPressTime > 0.5f)
            {
                vsInterval = 0f;
                vsPressCount = 0;
            }
            vsPressCount++;
            lastVsPressTime = InfiniteRunwayGame.Instance.TotalGameTime;
            if (vsPressCount > 15)
            {
                vsInterval = 1000f;
            }
            else if (vsPressCount > 10)
            {
                vsInterval = 500f;
            }
            else
            {
                vsInterval = 100f;
            }
        }

        /// <summary>
        /// Rounds up and then subtracts: -150 with a 100 step becomes -100 and then -200, the next
        /// multiple below.
        /// </summary>
        private void DecreaseAutopilotClimbRate()
        {
            GetVSInterval();
            if (SimInterface.Instance.Aircraft.Systems.Autopilot.TargetClimbRate % vsInterval != 0)
            {
                SimInterface.Instance.Aircraft.Systems.Autopilot.TargetClimbRate = (float)Math.Ceiling(SimInterface.Instance.Aircraft.Systems.Autopilot.TargetClimbRate / vsInterval) * vsInterval;
            }
            SimInterface.Instance.Aircraft.Systems.Autopilot.TargetClimbRate -= vsInterval;
        }

        /// <summary>
        /// Rounds down and then adds: 250 with a 100 step becomes 200 and then 300.
        /// </summary>
        private void IncreaseAutopilotClimbRate()
        {
            GetVSInterval();
            if (SimInterface.Instance.Aircraft.Systems.Autopilot.TargetClimbRate % vsInterval != 0)
            {
                SimInterface.Instance.Aircraft.Systems.Autopilot.TargetClimbRate = (float)Math.Floor(SimInterface.Instance.Aircraft.Systems.Autopilot.TargetClimbRate / vsInterval) * vsInterval;
            }
            SimInterface.Instance.Aircraft.Systems.Autopilot.TargetClimbRate += vsInterval;
        }

        private float lastSpeedPressTime;
        private int speedPressCount;
        private float speedInterval = 1f;
        /// <summary>
        /// Speed steps: 1 kt for presses 1 to 5, 5 for 6 to 10, 10 for 11 to 15, and 20 from 16 on.
        /// Presses more than 0.5 s apart restart the run.
        /// </summary>
        private void GetSpeedInterval()
        {
            if (InfiniteRunwayGame.Instance.TotalGameTime - lastSpeedPressTime > 0.5f)
            {
                speedInterval = 0f;
                speedPressCount = 0;
            }
            speedPressCount++;
            lastSpeedPressTime = InfiniteRunwayGame.Instance.TotalGameTime;
            if (speedPressCount > 15)
            {
                speedInterval = 20f;
            }
            else if (speedPressCount > 10)
            {
                speedInterval = 10f;
            }
            else if (speedPressCount > 5)
            {
                speedInterval = 5f;
            }
            else
            {
                speedInterval = 1f;
            }

        }
        
        /// <summary>
        /// Rounds up and then subtracts: 143 with a 5 step becomes 145 and then 140.
        /// </summary>
        private void DecreaseAutopilotSpeed()
        {
            GetSpeedInterval();
            if (SimInterface.Instance.Aircraft.Systems.Autopilot.TargetSpeed % speedInterval != 0)
            {
                SimInterface.Instance.Aircraft.Systems.Autopilot.TargetSpeed = (float)Math.Ceiling(SimInterface.Instance.Aircraft.Systems.Autopilot.TargetSpeed / speedInterval) * speedInterval;
            }
            SimInterface.Instance.Aircraft.Systems.Autopilot.TargetSpeed -= speedInterval;
        }

        /// <summary>
        /// Rounds down and then adds: 143 with a 5 step becomes 140 and then 145.
        /// </summary>
        private void IncreaseAutopilotSpeed()
        {
            GetSpeedInterval();
            if (SimInterface.Instance.Aircraft.Systems.Autopilot.TargetSpeed % speedInterval != 0)
            {
                SimInterface.Instance.Aircraft.Systems.Autopilot.TargetSpeed = (float)Math.Floor(SimInterface.Instance.Aircraft.Systems.Autopilot.TargetSpeed / speedInterval) * speedInterval;
            }
            SimInterface.Instance.Aircraft.Systems.Autopilot.TargetSpeed += speedInterval;
        }

        private float lastVerticalSpeedPressTime;
        private int verticalVerticalSpeedPressCount;
        private float verticalVerticalSpeedInterval = 1f;
        /// <summary>
        /// A second climb-rate counter, separate from GetVSInterval's: steps of 100 ft/min for
        /// presses 1 to 10 and 500 after that.
        /// </summary>
        private void GetVerticalSpeedInterval()
        {
            if (InfiniteRunwayGame.Instance.TotalGameTime - lastVerticalSpeedPressTime > 0.5f)
            {
                verticalVerticalSpeedInterval = 0f;
                verticalVerticalSpeedPressCount = 0;
            }
            verticalVerticalSpeedPressCount++;
            lastVerticalSpeedPressTime = InfiniteRunwayGame.Instance.TotalGameTime;
            if (verticalVerticalSpeedPressCount > 10)
            {
                verticalVerticalSpeedInterval = 500f;
            }
            else
            {
                verticalVerticalSpeedInterval = 100f;
            }
        }

        private void DecreaseAutopilotVerticalSpeed()
        {
            GetVerticalSpeedInterval();
            if (SimInterface.Instance.Aircraft.Systems.Autopilot.TargetClimbRate % verticalVerticalSpeedInterval != 0)
            {
                SimInterface.Instance.Aircraft.Systems.Autopilot.TargetClimbRate = (float)Math.Ceiling(SimInterface.Instance.Aircraft.Systems.Autopilot.TargetClimbRate / verticalVerticalSpeedInterval) * verticalVerticalSpeedInterval;
            }
            SimInterface.Instance.Aircraft.Systems.Autopilot.TargetClimbRate -= verticalVerticalSpeedInterval;
        }

        /// <summary>
        /// The same round-down-then-add stepping as IncreaseAutopilotClimbRate, but driven by the
        /// separate vertical-speed counter.
        /// </summary>
        private void IncreaseAutopilotVerticalSpeed()
        {
            GetVerticalSpeedInterval();
            if (SimInterface.Instance.Aircraft.Systems.Autopilot.TargetClimbRate % verticalVerticalSpeedInterval != 0)
            {
                SimInterface.Instance.Aircraft.Systems.Autopilot.TargetClimbRate = (float)Math.Floor(SimInterface.Instance.Aircraft.Systems.Autopilot.TargetClimbRate / verticalVerticalSpeedInterval) * verticalVerticalSpeedInterval;
            }
            SimInterface.Instance.Aircraft.Systems.Autopilot.TargetClimbRate += verticalVerticalSpeedInterval;
        }
            
        #endregion
        
        #region Methods
        /// <summary>
        /// Called each frame. It mirrors aircraft and autopilot state into the checkboxes and
        /// sliders, so states changed elsewhere, such as by the keyboard or the autopilot, show on
        /// the controls.
        /// </summary>
        public void Update(float dt)
        {
            brakesButton.Checked = Aircraft.IsBraking;
            reverseThrustButton.Checked = Aircraft.State.ReverseThrustState;
            landingGearButton.Checked = Aircraft.State.GearState == GearState.Down || Aircraft.State.GearState == GearState.MovingDown;
            ControlSurface spoilersSurface = Aircraft.ControlSurfaceManager.GetControlSurface(eSections.Spoilers);

            // The spoilers box follows the aircraft only when the aircraft has a spoilers surface.
            if (spoilersSurface != null)
            {
                spoilersButton.Checked = Aircraft.State.Spoilers;
            }

            if (InfiniteRunwayCore.Instance.ReplayManager.PlayState == PlayState.Replay)
            {
                float slideSpeed = 0f;
                // Jog values of 0 or above give a seek speed of 1 + 8v, and negative values give
                // 8v: 0 gives 1, 0.5 gives 5, 1 gives 9, -0.5 gives -4 and -1 gives -8.
                if (replayTuneSlider.Value >= 0)
                {
                    slideSpeed = 1f + (replayTuneSlider.Value * 8f);
                }
                else
                {
                    slideSpeed = (replayTuneSlider.Value * 8f);
                }
                InfiniteRunwayCore.Instance.ReplayManager.SeekSpeed = slideSpeed;
                if (!InfiniteRunwayCore.Instance.ReplayManager.IsPaused)
                {
                    // The status shows play speed times seek speed with two decimals: a play speed
                    // of 1 and a seek speed of 5 read "5.00x".
                    replayStatusTextBlock.Text = string.Format("{0:#0.00}x", InfiniteRunwayCore.Instance.ReplayManager.PlaySpeed * InfiniteRunwayCore.Instance.ReplayManager.SeekSpeed);   
                }
                else
                {
                    replayStatusTextBlock.Text = "Paused";
                }
            }

            // Keeps the throttle slider on the negated override value, the reverse of the mapping
            // in its change handler.
            throttleSlider.Value = -SimInterface.Instance.InputService.FlightCommands.ThrottleAxis.OverrideValue;
            hdgButton.Checked = SimInterface.Instance.Aircraft.Systems.Autopilot.EnableHeading;
            vsButton.Checked = SimInterface.Instance.Aircraft.Systems.Autopilot.EnableClimbRate;
            altButton.Checked = SimInterface.Instance.Aircraft.Systems.Autopilot.EnableAltitude;
            speedButton.Checked = SimInterface.Instance.Aircraft.Systems.Autopilot.EnableSpeed;
            autopilotButton.Checked = SimInterface.Instance.Aircraft.Systems.Autopilot.Enabled;
        }

        private bool _visible = true;

        public bool Enabled
        {
            get;
            set;
        }

        /// <summary>
        /// The setter shows or hides the whole display: the replay panel during replay, otherwise
        /// the menu row and the soft buttons, plus the camera row and the instrument/map container
        /// in every mode. The null checks cover the constructor's early call, before those panels
        /// exist.
        /// </summary>
        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;

                if (InfiniteRunwayCore.Instance.ReplayManager.PlayState == PlayState.Replay)
                {
                    replayPanel.Visibility = value;
                }
                else
                {
                    if (buttonsGrid != null)
                    {
                        buttonsGrid.Visibility = value;
                    }
                    
                    if (buttonsCanvas != null)
                    {
                        buttonsCanvas.Visibility = value;
                    }
                }

                if (cameraButtonGrid != null)
                {
                    cameraButtonGrid.Visibility = value;
                }

                if (hudPanelsContainer != null)
                {
                    hudPanelsContainer.Visibility = value;
                }
            }
        }

        private bool showInset = true;

        /// <summary>
        /// The setter hides or shows the inset map's grid and the inset row's VORS and DIRECT TO
        /// buttons together, and keeps the SHOW button's check in step.
        /// </summary>
        public bool ShowInset
        {
            get
            {
                return showInset;
            }
            set
            {
                showInset = value;
                insetUiGrid.Visibility = showInset;
                showInsetButton.Checked = showInset;
                insetNavaidsButton.Visibility = showInset;
                insetMapDirectToButton.Visibility = showInset;
            }
        }
        public static Color UIColor = Color.LightGreen;

        /// <summary>
        /// These are reused on every Render: the builders are cleared by setting Length to 0, and
        /// the single-slot array carries the one format argument. No new builder or array is made
        /// each frame.
        /// </summary>
        private StringBuilder stringBuilder = new StringBuilder(256);
        private string oatFormatString = "OAT {0}c";
        private string groundSpeedFormatString = "GS {0}";
        private string groundSpeedMachFormatString = "\nM {0:#0.00}";
        private object[] formatArgs = new object[1];
        private StringBuilder stateStringBuilder = new StringBuilder();

        /// <summary>
        /// Draws nothing and updates nothing while the display is hidden or disabled. Otherwise it
        /// refreshes the autopilot buttons, the two scales and the text readouts.
        /// </summary>
        public void Render(RenderingContext context)
        {
            if (!Visible || !Enabled)
            {
                return;
            }

            hdgButton.Checked = SimInterface.Instance.Aircraft.Systems.Autopilot.EnableHeading;
            altButton.Checked = SimInterface.Instance.Aircraft.Systems.Autopilot.EnableAltitude;
            
            airspeedIndicator.Value = SimInterface.Instance.Aircraft.State.IndicatedAirspeedKts;
            altimeter.Value = SimInterface.Instance.Aircraft.State.AltitudeMSL;

            // The vertical speed is converted from m/s to ft/min and truncated toward zero: -3.7
            // m/s gives about -728.
            verticalSpeedLabel.Text = ((int)FlightSimUtils.ConvertMetersPerSecToFeetPerMinutes(SimInterface.Instance.Aircraft.State.VerticalSpeed)).ToString();

            stateStringBuilder.Length = 0;

            stringBuilder.Length = 0;

            // The temperature is truncated to a whole number: 15.7 reads "OAT 15c".
            formatArgs[0] = ((int)SimInterface.Instance.Atmosphere.CurrentTemperature).ToString();
            stringBuilder.AppendFormat(oatFormatString, formatArgs);
            OATLabel.Text = stringBuilder.ToString();

            stringBuilder.Length = 0;
            // The ground-speed label gets two lines, ground speed truncated to whole knots and
            // Mach with two decimals, for example "GS 250" and "M 0.38".
            formatArgs[0] = ((int)SimInterface.Instance.Aircraft.State.GroundSpeedKts).ToString();
            stringBuilder.AppendFormat(groundSpeedFormatString, formatArgs);
            stringBuilder.AppendFormat(groundSpeedMachFormatString, SimInterface.Instance.Aircraft.State.MachNumber);
            groundSpeedLabel.Text = stringBuilder.ToString();
            
            UIColor = Color.LightGreen;
        }

        #endregion

        #region Other Methods
        
        /// <summary>
        /// The row now on screen. SetCurrentGrid hides it when switching, and ExitReplayMode shows
        /// it again.
        /// </summary>
        private Grid currentGrid;

        private DataGrid flightPlanDataGrid;
        /// <summary>
        /// Rows in push order, with the main row at the bottom. Pop shows whatever row is left on
        /// top.
        /// </summary>
        private Stack<Grid> gridStack = new Stack<Grid>();
        private bool canShowControls = true;
        private Grid insetUiGrid;
        private Button insetMapDirectToButton;
        private MapControl insetMap;
        private Button insetMapButton;
        private Button navaidsButton;
        private Button insetNavaidsButton;
        private Button showInsetButton;
        private Button nextSubCameraButton;
        private Canvas buttonsCanvas;
        private Canvas replayPanel;
        private MiddleSnapSlider replayTuneSlider;
        private TextBlock replayStatusTextBlock;

        private MFDPage currentMFDPage;
        private DeclutterLevel declutterLevel;

        /// <summary>
        /// Remembers, per row, the button that had focus when the row was left, so returning to the
        /// row restores that focus.
        /// </summary>
        Dictionary<Grid, UIControl> focusedButtonByGrid = new Dictionary<Grid, UIControl>();

        /// <summary>
        /// The map row turns the on-screen controls off; every other row turns them back on. The
        /// outgoing row is hidden and its focused child recorded before the new row is shown.
        /// </summary>
        private void SetCurrentGrid(Grid newGrid)
        {
            if (newGrid != null
                    // Disable the controls when on the Map Screens to avoid the user accidentally hitting the throttle when going through the menus
                    && newGrid.Equals(mapButtonsGrid))
            {
                this.CanShowControls = false;
            }
            else
            {
                this.CanShowControls = true;
            }

            // This bit of magic changes the default focused button based on where you were last
            if (currentGrid != null)
            {
                currentGrid.Visibility = false;

                UIControl focused = currentGrid.Children.Where(x => x.IsFocused == true).FirstOrDefault();
                if (focused != null)
                {
                    focusedButtonByGrid[currentGrid] = focused;
                }
            }

            newGrid.Visibility = true;

            // A row visited before gets its remembered button back. A new row focuses its first
            // child, which for secondary rows is the BACK button in column 0.
            if (focusedButtonByGrid.ContainsKey(newGrid))
            {
                UIControl control = focusedButtonByGrid[newGrid];
                if (control != null)
                {
                    control.SetFocus();
                }
            }
            else
            {
                UIControl control = newGrid.Children.FirstOrDefault();
                if (control != null)
                {
                    control.SetFocus();
                }
            }

            currentGrid = newGrid;
        }

        /// <summary>
        /// The switch runs later through the dispatcher. The row is made current first and then
        /// pushed, so the stack top always matches the row on screen once the queued action has
        /// run.
        /// </summary>
        private void Push(Grid grid)
        {
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    SetCurrentGrid(grid);
                    gridStack.Push(grid);
                }));
        }

        private void Pop()
        {
            // Removes the top row and shows the one beneath it; nothing happens when the stack is
            // already empty.
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (gridStack.Count > 0)
                    {
                        gridStack.Pop();

                        Grid grid = gridStack.Peek();
                        SetCurrentGrid(grid);
                    }
                }));
        }

        /// <summary>
        /// Each row has eight equal columns of 12.5% and a height of 39 scaled by backbuffer height
        /// / 480, placed along the bottom edge. At 1280×720 the scale is 1.5, giving a height of 58
        /// and a top of 661.
        /// </summary>
        private Grid CreateGrid()
        {
            Grid grid = new Grid();

            int width = InfiniteRunwayGame.Instance.Graphics.PreferredBackBufferWidth;
            int height = InfiniteRunwayGame.Instance.Graphics.PreferredBackBufferHeight;

            float percentage = 12.5f / 100f;
            float heightScaling = ((float)height / 480);

            grid.ColumnDefinitions.Add(new ColumnDefinition() { HasStar = true, Percentage = percentage });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { HasStar = true, Percentage = percentage });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { HasStar = true, Percentage = percentage });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { HasStar = true, Percentage = percentage });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { HasStar = true, Percentage = percentage });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { HasStar = true, Percentage = percentage });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { HasStar = true, Percentage = percentage });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { HasStar = true, Percentage = percentage });
            
            float gridHeight = 39 * heightScaling;
            
            grid.Bounds = new Rectangle(0, (int)(height - gridHeight), width, (int)gridHeight);

            return grid;
        }

        #endregion

        #region Flight Plan

        /// <summary>
        /// The flight plan's next waypoint is drawn in a distinct colour. Text is centred
        /// vertically in the row: a row 30 tall at y 100 with text 14 tall is drawn at y 108.
        /// </summary>
        private void flightPlanDataGrid_CellRendering(DataGrid grid, RenderingContext context, object item, string value, DataGridColumnDefinition columnDefinition, Rectangle rowBounds, int columnIndex, Rectangle cellBounds, Color foreground)
        {
            Waypoint wp = item as Waypoint;
            if (InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.NextWaypoint != null
                && InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.NextWaypoint.Equals(wp))
            {
                foreground = new Color(255, 69, 248);
            }

            Vector2 textSize = context.MeasureString(grid.Font, value);
            context.DrawString(grid.Font, new Vector2(cellBounds.X, (int)(rowBounds.Y + (rowBounds.Height - textSize.Y) / 2)), foreground, value);
        }

        #endregion

        #region Runways List

        private void runwaysListbox_RenderingItem(ListBox list, RenderingContext context, object item, Rectangle bounds, Color foreground, int rowIndex)
        {
            RunwayDefinition runway = item as RunwayDefinition;

            // Surface and size text are grey unless the row is selected; the runway-ends title
            // always uses the list's foreground colour.
            bool selected = list.SelectedItem != null && list.SelectedItem.Equals(item);
            Color fgColor = selected ? foreground : new Color(92, 92, 92);

            if (runway != null)
            {
                int font = UIUtils.GetFontForCurrentResolution("Consolas", 11);
                // The first line shows the low and high end identifiers on the left and the
                // surface right-aligned with a 2-unit margin.
                context.DrawString(font, new Vector2(bounds.X, bounds.Y), foreground, string.Format("{0} - {1}", runway.LowEnd.Identifier, runway.HighEnd.Identifier));
                string data1 = string.Format("{0}", runway.Surface);
                Vector2 data1Size = context.MeasureString(font, data1);
                context.DrawString(font, new Vector2(bounds.Right - data1Size.X - 2, bounds.Y), fgColor, data1);

                font = UIUtils.GetFontForCurrentResolution("Consolas", 10);
                // Length and width are converted from meters to whole feet: 3000 × 45 m reads
                // "9842 x 147ft". The line sits just under the surface text, raised by 2.
                string data2 = string.Format("{0} x {1}ft", (int)FlightSimUtils.ConvertMetersToFeet(runway.Length), (int)FlightSimUtils.ConvertMetersToFeet(runway.Width));
                Vector2 data2Size = context.MeasureString(font, data2);
                context.DrawString(font, new Vector2(bounds.Right - data2Size.X - 2, bounds.Y + data1Size.Y - 2), fgColor, data2);
            }

        }

        #endregion
        
        private void UpdateHudStatus()
        {
            
            // Cameras that cannot show a HUD hide the instrument panel, the INSET button and the
            // HUD toggle. Cameras that can show the panel only when flight parameters are on.
            bool hudVisible = InfiniteRunwayCore.Instance.CurrentCamera.CanShowHud;
            if (hudVisible)
            {
                this.insetMapButton.Visibility = true;
                this.showFlightParametersButtton.Visibility = true;
                this.showFlightParametersButtton.Checked = ShowFlightParameters;
                this.pfdPanel.Visibility = ShowFlightParameters;
            }
            else
            {
                this.insetMapButton.Visibility = false;
                this.showFlightParametersButtton.Visibility = false;
                this.pfdPanel.Visibility = false;
            }

            // The camera button's label is the current camera's string form, refreshed on every
            // camera change.
            this.nextSubCameraButton.Text = string.Format("{0}", InfiniteRunwayCore.Instance.CurrentCameraContainer.CurrentCamera.ToString());
        }
    }

    /// <summary>
    /// Levels of HUD clutter removal. ToggleHUD cycles through None, One and Two only, and the
    /// DeclutterLevel setter relies on the numeric order, with None as 0, for its &lt;=
    /// comparisons.
    /// </summary>
    public enum DeclutterLevel
    {
        None = 0,
        One,
        Two,
        All
    }
}
