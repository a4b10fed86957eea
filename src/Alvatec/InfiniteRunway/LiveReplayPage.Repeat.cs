/*
 * Runs the live replay screen with its map, HUD, message logs, camera selector and timeline. The
 * constructor does nothing; Render calls Initialize on the first frame this page is current, and
 * Initialize builds the control tree and subscribes to world, replay, ATC and speech events.
 * Update then runs each frame to read keys, reconcile both message lists and the messengers with
 * the current message source, and keep the HUD target on the selected camera's aircraft. The
 * initialized flag links them: leaving for another page, changing layout or disposing clears it so
 * the next Render rebuilds, and gestures are ignored until it is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.ATC;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
	public partial class LiveReplayPage : Grid
	{
		private JogControl cameraJog;
		private LiveReplayTimelineControl liveReplayTimeline;
		private Button playPauseButton;
		private MapControl mapControl;
		private Grid mapGrid;
		private MapControl fullMapControl;
		private Grid fullMapGrid;
		private Grid messageLogGrid;
		private MessageLogListBox messagesListBox;
		private TabControl tabControl;
		private TextBlock statesTextBlock;
		private Button statsButton;
		private Button atcButton;
		private JogControl layoutJogControl;
		private Button seekFordwardButton;
		private Button seekBackButton;
		private HUDControl hudControl;
		private Grid sideBarGrid;
		private Grid allControlsGrid;
		private Grid resizableGrid;
		private Grid fullMessageLogGrid;
		private MessageLogListBox fullMessagesListBox;
		private float backupVolume;
		private Button muteATCButton;
		private Button fullMuteATCButton;
		private TextBlock currentTimeTextBlock;
		private bool autoScroll;
		protected UI.ContextMenuEx contextMenu;
		private bool ignoreLayoutChanges;

		/// <summary>
		/// Emptied and refilled from every aircraft state list; the save callback reads the entry
		/// for currentStateHandle from it.
		/// </summary>
		public SortedDictionary<StateHandle, ATC.AircraftStateInfo> currentAircraftStateInfos;
		/// <summary>
		/// Handle-to-path table built in Initialize and copied into StatePathByStateHandle.
		/// </summary>
		private Dictionary<StateHandle, String> StatesByHandle;
		/// <summary>
		/// Handle-to-path lookup used by the aircraft state handler, keyed with
		/// StateHandle.StateHandleComparer.
		/// </summary>
		private Dictionary<StateHandle, String> StatePathByStateHandle;
		/// <summary>
		/// Path-to-display data giving each state's label, unit and scale factor.
		/// </summary>
		private Dictionary<String, StateInfo> statePathToFriendlyName;
		/// <summary>
		/// The ATIS text built the last time, compared with each new one.
		/// </summary>
		private string lastAtis;

		/// <summary>
		/// Everything is built lazily by Initialize from Render, so the constructor does no work
		/// and the fields stay null until then.
		/// </summary>
		public LiveReplayPage()
		{


		}

		/// <summary>
		/// Raised only while Update copies the world's camera index into cameraJog.
		/// </summary>
		bool disableSelectionChangeUpdates;
		/// <summary>
		/// Render builds the page while this is false; the stats and ATC buttons, the layout
		/// selector and Dispose clear it, and the gesture handlers ignore input until it is set
		/// again.
		/// </summary>
		private bool initialized;
		/// <summary>
		/// Root of the page's control tree, attached to the page near the end of Initialize.
		/// </summary>
		private UIControl layoutRoot;
		private bool showSplash;
		public partial class DuplicateKeyComparer<TKey> : IComparer<TKey> where TKey : IComparable
		{
		} 
		/// <summary>
		/// Builds the whole page on the first render while this page is current; a button that
		/// leaves the page clears initialized so the page rebuilds on its next render.
		/// </summary>
		private void Initialize()
		{
			this.initialized = true;

			// The comparer is used in place of key equality, so the ordering it gives decides how
			// entries sharing a handle are stored.
			currentAircraftStateInfos = new SortedDictionary<StateHandle, ATC.AircraftStateInfo>(new DuplicateKeyComparer<StateHandle>());

			// Shown on the small map's grid; UpdateLayout hides it in every layout.
			currentTimeTextBlock = new TextBlock { Bounds = new Rectangle(10, 5, 60, 35), TextHorizontalAlignment = TextHorizontalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center, FontWeight = FontWeight.Bold, VerticalAlignment = VerticalAlignment.Center, TextVerticalAlignment = TextVerticalAlignment.Center, TextSize = 16 };
			// Refreshes the clock text ten times a second but skips while the side drawer menu is
			// open.
			timers.Add(new Timer(TimeSpan.FromMilliseconds(100), () => { if (UI.SideDrawerControl.ShowingMenu) return; currentTimeTextBlock.Text = Services.LiveReplaySystem.LiveReplaySystemData.clock.CurrentTime.ToString("hh:mm:ss"); }));

			UI.ContextMenuEx.CommonInitialize();

			UI.hudControl.Update(0);
			// Starts empty; the timeline and the resizable grid are added once every control
			// exists.
			layoutRoot = new UIControl();
			// Screens narrower than 800 pixels only let a double tap hide the side bar and a long
			// press show it; wider screens toggle freely.
			if (InfiniteRunwayUI.Instance.settings.screenResolution.X < 800)
			{
				DoubleTapCommand = (x) => { if (SideBarVisible) { InfiniteRunwayUI.Instance.UI.ToggleSideBar.Invoke(); } };
				LongPressCommand = (x) => { if (!SideBarVisible) InfiniteRunwayUI.Instance.UI.ToggleSideBar.Invoke(); };
			}
			else
			{
				DoubleTapCommand = (x) => { InfiniteRunwayUI.Instance.UI.ToggleSideBar.Invoke(); };
				// On wide screens a long press only acts while the side bar is hidden and the
				// small map is showing.
				LongPressCommand = (x) => { if (SideBarVisible || !mapControl.Visible) return; InfiniteRunwayUI.Instance.UI.ToggleSideBar.Invoke(); };
			}

			// Each Initialize run adds one more handler to this shared callback.
			RecordingCallbacks.Instance.SaveCallback += () =>
			{
				// Tags the current camera only when a valid state handle is selected, since the
				// dictionary lookup would throw otherwise.
				if(currentStateHandle != StateHandle.Invalid)
					RecordingCallbacks.Instance.EnqueueTag(currentAircraftStateInfos[currentStateHandle].guid, cameraJog.SelectedItemText);
			};

			// Maps state paths to display names, units and the factor that turns the raw value
			// into shown units, e.g. radians times 180/pi for degrees.
			statePathToFriendlyName = new Dictionary<string, StateInfo>()
            {
                { "v3/environment/ias", new StateInfo() { Name = "IAS", StateType = typeof(double), StateUnit = StateUnit.MetersPerSecond, Multiplier = 1/Conversions.Knots } },
                { "v3/environment/gForce", new StateInfo() { Name = "G-Force", StateType = typeof(double) } },
                { "v3/environment/landingGear", new StateInfo() { Name = "Landing Gear", StateType = typeof(double), StateUnit = StateUnit.Radians, Multiplier = 180.0 / Math.PI } },
                { "v3/airport/runwayDesignator", new StateInfo() { Name = "Runway", StateType = typeof(string) } },
                { "global.gameState.speed", new StateInfo() { Name = "Speed", StateType = typeof(float) } },
                { "v3/environment/airspeed", new StateInfo() { Name = "Airspeed", StateType = typeof(double), StateUnit = StateUnit.MetersPerSecond, Multiplier = 1/Conversions.Knots } },
                { "v3/environment/aoa", new StateInfo() { Name = "AoA", StateType = typeof(double) } },
                { "v3/environment/autospoilersArmed", new StateInfo() { Name = "Autospoilers Armed", StateType = typeof(bool) } },
                { "v3/environment/density", new StateInfo() { Name = "Density", StateUnit = StateUnit.Unitless, StateType = typeof(double) } },
                { "v3/environment/uTurnDirection", new StateInfo() { Name = "U-Turn Direction", StateUnit = StateUnit.Unitless, StateType = typeof(bool) } },
                { "v3/environment/spoilers", new StateInfo() { Name = "Spoilers", StateType = typeof(double), StateUnit = StateUnit.Radians, Multiplier = 180.0 / Math.PI } },
                { "v3/environment/groundSpeed", new StateInfo() { Name = "Ground Speed", StateType = typeof(double), StateUnit = StateUnit.MetersPerSecond, Multiplier = 1/Conversions.Knots } },
                { "v3/environment/taxiLightsOn", new StateInfo() { Name = "Taxi Lights", StateType = typeof(bool) } },
                { "v3/environment/lightsOn", new StateInfo() { Name = "Lights", StateType = typeof(bool) } },
                { "v3/environment/parkingBrake", new StateInfo() { Name = "Parking Brake", StateType = typeof(double) } },
                { "v3/environment/speedBrake", new StateInfo() { Name = "Speed Brake", StateType = typeof(double) } },
                { "v3/environment/strobeLightsOn", new StateInfo() { Name = "Strobe Lights", StateType = typeof(bool) } },
                { "v3/environment/windDirection", new StateInfo() { Name = "Wind Direction", StateType = typeof(double), StateUnit = StateUnit.Radians, Multiplier = 180.0 / Math.PI } },
                { "v3/environment/windSpeed", new StateInfo() { Name = "Wind Speed", StateType = typeof(double), StateUnit = StateUnit.MetersPerSecond, Multiplier = 1/Conversions.Knots } },
                { "v3/environment/wing ice protection", new StateInfo() { Name = "Wing Ice Protection", StateType = typeof(bool) } },
                { "v3/environment/fuel", new StateInfo() { Name = "Fuel", StateType = typeof(double), Multiplier = 1 } },
                { "userAircraftState.engines.engine1.reverseThrustScalar", new StateInfo() { Name = "Reverse Thrust 1", StateType = typeof(double) } },
                { "userAircraftState.engines.engine2.reverseThrustScalar", new StateInfo() { Name = "Reverse Thrust 2", StateType = typeof(double) } },
                { "userAircraftState.engines.engine3.reverseThrustScalar", new StateInfo() { Name = "Reverse Thrust 3", StateType = typeof(double) } },
                { "userAircraftState.engines.engine4.reverseThrustScalar", new StateInfo() { Name = "Reverse Thrust 4", StateType = typeof(double) } },
                { "userAircraftState.engines.engine5.reverseThrustScalar", new StateInfo() { Name = "Reverse Thrust 5", StateType = typeof(double) } },
                { "userAircraftState.engines.engine6.reverseThrustScalar", new StateInfo() { Name = "Reverse Thrust 6", StateType = typeof(double) } },
                { "userAircraftState.detents.stateMachine.current", new StateInfo() { Name = "Detent State Machine", StateType = typeof(double), StateUnit = StateUnit.Unitless } },
                { "userAircraftState.detents.lastContactWithGround", new StateInfo() { Name = "Last Ground Contact", StateType = typeof(double), StateUnit = StateUnit.Seconds } }
                           };
			// Maps numeric state handles to the paths used as keys above; a handle missing here
			// makes the lookup in the aircraft state handler throw.
			StatesByHandle = new Dictionary<StateHandle, string>
			{
				{ new StateHandle(115, typeof(double)), "global.gameState.speed" },
				{ new StateHandle(104, typeof(double)), "v3/environment/airspeed" },
				{ new StateHandle(94, typeof(double)), "v3/environment/density" },
				{ new StateHandle(65, typeof(bool)), "v3/environment/lightsOn" },
				{ new StateHandle(26, typeof(bool)), "v3/environment/uTurnDirection" },
				{ new StateHandle(124, typeof(bool)), "v3/environment/strobeLightsOn" },
				{ new StateHandle(50, typeof(double)), "v3/environment/gForce" },
				{ new StateHandle(67, typeof(bool)), "v3/environment/autospoilersArmed" },
				{ new StateHandle(40, typeof(double)), "v3/environment/ias" },
				{ new StateHandle(11, typeof(string)), "v3/airport/runwayDesignator" },
				{ new StateHandle(24, typeof(double)), "v3/environment/aoa" },
				{ new StateHandle(51, typeof(double)), "v3/environment/landingGear" },
				{ new StateHandle(116, typeof(double)), "v3/environment/fuel" },
				{ new StateHandle(56, typeof(double)), "v3/environment/parkingBrake" },
				{ new StateHandle(61, typeof(double)), "v3/environment/spoilers" },
				{ new StateHandle(110, typeof(double)), "v3/environment/windDirection" },
				{ new StateHandle(35, typeof(double)), "v3/environment/windSpeed" },
				{ new StateHandle(102, typeof(double)), "v3/environment/groundSpeed" },
				{ new StateHandle(79, typeof(bool)), "v3/environment/wing ice protection" },
				{ new StateHandle(86, typeof(double)), "v3/environment/speedBrake" },
				{ new StateHandle(103, typeof(bool)), "v3/environment/taxiLightsOn" },
			{ new StateHandle(22, typeof(double)), "userAircraftState.engines.engine1.reverseThrustScalar"},
			{ new StateHandle(23, typeof(double)), "userAircraftState.engines.engine2.reverseThrustScalar"},
			{ new StateHandle(38, typeof(double)), "userAircraftState.engines.engine3.reverseThrustScalar"},
			{ new StateHandle(136, typeof(double)), "userAircraftState.detents.lastContactWithGround"},
			{ new StateHandle(137, typeof(double)), "userAircraftState.detents.stateMachine.current"},
			};

			// Copied into a dictionary with the handle comparer so lookups use that comparer's
			// equality instead of the default.
			StatePathByStateHandle = new Dictionary<StateHandle, string>(new StateHandle.StateHandleComparer());

			// The indexer is used, so a handle that compares equal to an earlier one overwrites
			// its path.
			foreach (var kvp in StatesByHandle)
			{
				StatePathByStateHandle[kvp.Key] = kvp.Value;
			}

			backgroundColor = Colors.Black;
			mapControl = new MapControl { BackgroundColor = Colors.Black, Margin = new Rectangle(0, 40, 0, 0), ParentLayout = this };

			// A 60-pixel-high strip across the top; its layout selector drives UpdateLayout
			// through the handler further down.
			hudControl = new HUDControl
			{
				VerticalAlignment = VerticalAlignment.Top,
				HorizontalAlignment = HorizontalAlignment.Stretch,
				Bounds = new Rectangle(0, 0, 0, 60)
			};
			mapGrid = new Grid
			{
				Background = mapControl.BackgroundColor,
				Children = { mapControl }
			};

			// The shared side drawer and its ATC items stay hidden on this page; the drawer itself
			// is added to the resizable grid below.
			SideDrawerControl.Instance.Visible = false;
			UI.SideDrawerControl.Instance.AtcElementsVisible = false;

			mapGrid.Children.Add(currentTimeTextBlock);

			var closeMapButton = new Button { Bounds = new Rectangle(10, 5, 70, 35), Content = "Close Map", Margin = new Rectangle(5), Visible = false, ParentLayout = this };
			closeMapButton.ButtonClicked += (sender, e) => {
				if (closeMapButton.ParentLayout.Root != this)
					return;
				// Closing hides the button and the full map and brings back the shared HUD, behind
				// the same root check as the full-map close button.
				closeMapButton.Visible = false;
				fullMapGrid.Visible = false;
				UI.hudControl.Visible = true;
				};
			mapGrid.Children.Add(closeMapButton);

			// Starts with no items; CreateCameraList fills it from the replay's camera list, and a
			// long press opens the camera menu in listBox_LongPress.
			cameraJog = new JogControl(true) { Bounds = new Rectangle(0, 0, 80, 40), Margin = new Rectangle(3, 5, 4, 5), VerticalAlignment = VerticalAlignment.Bottom, HorizontalAlignment = HorizontalAlignment.Stretch, Items = { } };

			liveReplayTimeline = new LiveReplayTimelineControl { BufferColor = Colors.White, BackgroundColor = Color.DimGray };
			liveReplayTimeline.BackgroundColor.A = 125;
			liveReplayTimeline.Margin = new Rectangle(2, 0, 2, 0);
			liveReplayTimeline.VerticalAlignment = VerticalAlignment.Bottom;
			// The timeline leaves 180 pixels of the screen width for the controls beside it.
			liveReplayTimeline.Bounds = new Rectangle(0, 0, InfiniteRunwayUI.Instance.settings.screenResolution.X - 180, 25);
			liveReplayTimeline.HorizontalAlignment = HorizontalAlignment.Center;

			// The label names the next action: Play while paused and Pause while playing, matching
			// PlayPauseButton_ButtonClicked.
			playPauseButton = new Button { Bounds = new Rectangle(0, 0, 35, 35), Margin = new Rectangle(3), HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Bottom, Content = Services.LiveReplaySystem.LiveReplaySystemData.Paused ? "Play" : "Pause" };
			playPauseButton.ButtonClicked += PlayPauseButton_ButtonClicked;
			Device.AccelerometerEnabled = true;
			// Two tabs, MESSAGE and STATES, each holding an empty black grid.
			List<TabItem> tabs = new List<TabItem> { new TabItem("MESSAGE", new Grid { BackgroundColor = Colors.Black, VerticalAlignment = VerticalAlignment.Stretch, HorizontalAlignment = HorizontalAlignment.Stretch, Margin = new Rectangle(0, 0, 0, 0) }), new TabItem("STATES", new Grid { BackgroundColor = Colors.Black, VerticalAlignment = VerticalAlignment.Stretch, HorizontalAlignment = HorizontalAlignment.Stretch, Margin = new Rectangle(0, 0, 0, 0) }) };

			tabControl = new TabControl { Tabs = tabs, BackgroundColor = Colors.Black, Margin = new Rectangle(1, 5, 1, 10) };

			// Holds all page content; its children are added in a fixed order once allControlsGrid
			// exists.
			resizableGrid = new Grid
			{
				Bounds = new Rectangle(0, 100, 100, 0),
				BackgroundColor = Colors.Black,
				Children = { }
			};

			// Starts hidden; whenever there is a message source, Update shows it only while the
			// side bar and the small map are both hidden.
			messageLogGrid = new Grid
			{
				HorizontalAlignment = HorizontalAlignment.Stretch,
				VerticalAlignment = VerticalAlignment.Stretch,
				Margin = new Rectangle(1, 10, 1, 10),
				Bounds = new Rectangle(layoutRoot.Bounds.Left, Layout.Bounds.Top, layoutRoot.Bounds.Width, layoutRoot.Bounds.Height),
				BackgroundColor = Colors.Gray,
				Children = { },
				Visible = false
			};

			// Bounds are copied from messageLogGrid; the same list is also placed in the raw
			// messages panel and in messageLogGrid.
			messagesListBox = new MessageLogListBox
			{
				Margin = new Rectangle(5),
				HorizontalAlignment = HorizontalAlignment.Stretch,
				VerticalAlignment = VerticalAlignment.Stretch,
				Bounds = messageLogGrid.Bounds
			};
			// Selecting a row sets Info2 to the message stored in its Tag.
			messagesListBox.SelectionChanged += MessagesListBox_ItemClicked;

			// Its text is rebuilt by the aircraft state handler and shown through the side drawer
			// created further down.
			statesTextBlock = new TextBlock { Bounds = new Rectangle(5, 5, 140, 50) };

			// Starts hidden; Update shows or hides the list inside it according to the play state.
			fullMessageLogGrid = new Grid
			{
				HorizontalAlignment = HorizontalAlignment.Stretch,
				VerticalAlignment = VerticalAlignment.Center,
				Margin = new Rectangle(50, 8),
				Bounds = Layout.Bounds,
				BackgroundColor = Colors.Gray,
				Children = { },
				Visible = false
			};

			fullMessagesListBox = new MessageLogListBox
			{
				Parent = this,
				Margin = new Rectangle(5),
				HorizontalAlignment = HorizontalAlignment.Stretch,
				VerticalAlignment = VerticalAlignment.Stretch,
				Bounds = fullMessageLogGrid.Bounds
			};
			// Selecting a row sets Info to the message stored in its Tag.
			fullMessagesListBox.SelectionChanged += FullMessagesListBox_ItemClicked;

			sideBarGrid = new Grid { Bounds = new Rectangle(0, 0, 0, 0) };

			// Shown and loaded only by a long press, in Instance_LongPress.
			fullMapControl = new MapControl { BackgroundColor = Colors.Black, Margin = new Rectangle(0, 0, 0, 0), ParentLayout = this };
			fullMapGrid = new Grid
			{
				Background = mapControl.BackgroundColor,
				Visible = false,
				Children = { fullMapControl }
			};

			var fullMapCloseButton = new Button { Parent = this, Bounds = new Rectangle(10, 5, 90, 35), Content = "Close Map", Margin = new Rectangle(5), VerticalAlignment = VerticalAlignment.Bottom };
			// Ignores clicks unless this page is the root of the button's layout, so stale buttons
			// on a replaced page do nothing.
			fullMapCloseButton.ButtonClicked += (sender, e) => {
				if (fullMapCloseButton.ParentLayout.Root != this)
					return;
				fullMapGrid.Visible = false;
				// The HUD is restored only in layout 1, matching where the long press hides it.
				if (Layout.directionIndex == 1) UI.hudControl.Visible = true;
				};
			fullMapGrid.Children.Add(fullMapCloseButton);

			// Starts as Unmute when UsingAudioPipelineSpeechService is set and as Mute otherwise;
			// UpdateLayout makes it visible in every layout.
			muteATCButton = new Button { Bounds = new Rectangle(0, 100, 50, 50), HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Bottom, Margin = new Rectangle(5), Content = Audio.SoundEngine.UsingAudioPipelineSpeechService ? "Unmute" : "Mute" };
			information = new TextBlock { Alpha = 0, Visible = false, Bounds = new Rectangle(Bounds.Width / 2 - 75, Bounds.Height / 4 * 3, 150, 30), VerticalAlignment = VerticalAlignment.Bottom, Foreground = Colors.White, HorizontalAlignment = HorizontalAlignment.Center, BackgroundColor = Colors.Gray, TextVerticalAlignment = TextVerticalAlignment.Center, TextHorizontalAlignment = TextHorizontalAlignment.Center };

			fullMuteATCButton = new Button { Bounds = new Rectangle(0, 100, 50, 50), HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Stretch, Margin = new Rectangle(5), Content = Audio.SoundEngine.UsingAudioPipelineSpeechService ? "Unmute" : "Mute" };

			menuButton = new Button { Bounds = new Rectangle(0, 0, 35, 35), Margin = new Rectangle(18, 5), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top, Content = "Menu", ForegroundColor = Colors.White };
			// MenuLauncher gets a factory that builds a MenuPage from pauseStateToRestore and the
			// SetPauseState callback.
			menuButton.ButtonClicked += new UI.MenuLauncher(menuButton, () => new MenuPage(pauseStateToRestore, SetPauseState)).Launch;
			// This handler and the one added later both run on each toggle; the second one
			// changes the visibility.
			InfiniteRunwayUI.Instance.UI.ToggleSideBar += () =>
            {
                SideBarVisible = sideBarGrid.Visible;
            };

			// Gathers the HUD, the raw message panel, the playback and seek controls, the bottom
			// strip, the tabs and the mute buttons into one stretched grid.
			allControlsGrid = new Grid
			{
				HorizontalAlignment = HorizontalAlignment.Stretch,
				VerticalAlignment = VerticalAlignment.Stretch,
				Margin = new Rectangle(60, 47, 60, 38),
				Bounds = Layout.Bounds,
				Children =
				{
				hudControl,
				closeMapButton,
				{ new Grid { VerticalAlignment = VerticalAlignment.Stretch, Margin = new Rectangle(0,217,0,65), Background = new Color(0,0,0,192), Children = { { new Grid { VerticalAlignment = VerticalAlignment.Stretch, Margin = new Rectangle(0,0,58,0), Children = { messagesListBox } } }, { new TextBlock { Text = "Raw Messages", FontSize = 14, ForegroundColor = Colors.White, VerticalAlignment = VerticalAlignment.Top, HorizontalAlignment = HorizontalAlignment.Left, Margin=new Rectangle(5,0), Bounds = new Rectangle(0,0,120,20) } }, new Grid { VerticalAlignment = VerticalAlignment.Top, Background = new Color(64,64,64,192), Margin = new Rectangle(0,20,0,0), Bounds = new Rectangle(0,0,0,40), Children = { { new Button { ForegroundColor = Colors.White, BackgroundColor = Color.DimGray, Bounds = new Rectangle(5, 2, 50, 36), VerticalAlignment = VerticalAlignment.Stretch, Margin = new Rectangle(3), Content = "Clear" } } } } } }  },
					playPauseButton,
					new Grid { Bounds = new Rectangle(0, 0, 150, 70), BackgroundColor = new Color(25, 25, 25, 128), HorizontalAlignment = HorizontalAlignment.Right, Children = { seekFordwardButton = new Button { VerticalAlignment = VerticalAlignment.Top, BackgroundColor = Color.Black, HorizontalAlignment = HorizontalAlignment.Right, Content = "Rewind >>", Bounds = new Rectangle(0, 7, 72, 28), Margin = new Rectangle(115, 10), ForegroundColor = Colors.White }, seekBackButton = new Button { VerticalAlignment = VerticalAlignment.Top, BackgroundColor = Color.Black, Content = "<< Skip", Margin = new Rectangle(1, 10), Bounds = new Rectangle(0, 7, 72, 28), ForegroundColor = Colors.White } } },
					new Grid { BackgroundColor = Colors.Black, HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Bottom, Margin = new Rectangle(5,-22,0,2), Children = { cameraJog, liveReplayTimeline } },
					tabControl, muteATCButton, fullMuteATCButton
				}
			};
			// The side drawer made here displays statesTextBlock inside sideBarGrid.
			sideBarGrid.Children.Add(new SideDrawerControl(statesTextBlock));

			// Replaces the earlier information block; only this one is added to the layout.
			information = new TextBlock { Alpha = 0, Visible = false, VerticalAlignment = VerticalAlignment.Bottom, Foreground = Colors.White, HorizontalAlignment = HorizontalAlignment.Center, BackgroundColor = Colors.Gray, TextVerticalAlignment = TextVerticalAlignment.Center, TextHorizontalAlignment = TextHorizontalAlignment.Center };

			layoutRoot.Children.Add(liveReplayTimeline);
			layoutRoot.Children.Add(resizableGrid);

			// allControlsGrid goes in first, followed by the tabs, the log grid, the small map,
			// the full log, the full map, the side bar, the menu button and the shared drawer.
			resizableGrid.Children.Add(allControlsGrid);
			resizableGrid.Children.Add(tabControl);
			resizableGrid.Children.Add(messageLogGrid);

			messageLogGrid.Children.Add(messagesListBox);

			resizableGrid.Children.Add(mapGrid);
			resizableGrid.Children.Add(fullMessageLogGrid);
			resizableGrid.Children.Add(fullMapGrid);

			fullMessageLogGrid.Children.Add(fullMessagesListBox);

			resizableGrid.Children.Add(sideBarGrid);
			resizableGrid.Children.Add(menuButton);
			resizableGrid.Children.Add(UI.SideDrawerControl.Instance);

			this.layoutRoot = layoutRoot;

			// Vertical until UpdateLayout picks a layout; only layout 2 anchors it left.
			layoutRoot.Layout = VerticalLayout.Vertical;

			ApplyUIChanges();

			// Layout 2 is chosen after ApplyUIChanges so the resize below uses it.
			Layout.directionIndex = 2;

			// Resize sizes the page layout to the window before the children re-lay out.
			Layout.Resize(WindowSize);
			Layout.ChildrenResized();

			// Set again after layout, this time with the font size as well: 24 with Play when
			// paused and 16 with Pause otherwise, then the texture is redrawn.
			playPauseButton.Content = Services.LiveReplaySystem.LiveReplaySystemData.Paused ? "Play" : "Pause";
			playPauseButton.FontSize = Services.LiveReplaySystem.LiveReplaySystemData.Paused ? 24 : 16;
			playPauseButton.InvalidateTexture();

			// Fills both logs from the replay's message log before the ATC message events are
			// subscribed.
			AddMessageLogItems();

			// Positions in this list are the selector indexes that
			// LayoutJogControl_SelectedItemChanged reads back from Layout.layoutChoices.
			var layoutChoices = new List<ItemChoice>();

			layoutChoices.Add(new ItemChoice("Device Mount") { Name = "Layout 1" });
			layoutChoices.Add(new ItemChoice("Pilot's Seat") { Name = "Layout 2" });
			layoutChoices.Add(new ItemChoice("Landscape") { Name = "Layout 3" });
			Layout.layoutChoices = layoutChoices;
			// SelectedIndex 0 is set in the initializer, before the change handler is attached, so
			// building the page does not trigger a layout change and a rebuild.
			layoutJogControl = new JogControl(false)
			{
				Parent = this,
				Bounds = new Rectangle(10, 5, 50, 50),
				VerticalAlignment = VerticalAlignment.Top,
				HorizontalAlignment = HorizontalAlignment.Right,
				Margin = new Rectangle(5),
				Items = layoutChoices.Cast<IJoggableObject>().ToList(),
				SelectedIndex = 0
			};

			layoutJogControl.SelectedItemChanged += LayoutJogControl_SelectedItemChanged;
			// Side bar visibility starts from the saved preference.
			var alwaysHideSideBar = Settings.Instance.AlwaysHideSidebar;
			// The control and the page flag start from the same saved preference so that they
			// agree.
			sideBarGrid.Visible = !alwaysHideSideBar;
			SideBarVisible = !alwaysHideSideBar;
			disableSelectionChangeUpdates = false;
			InfiniteRunwayUI.Instance.UI.ToggleSideBar += () =>
			{
				// On narrow screens toggling always hides the side bar and the saved preference is
				// left alone.
				if (InfiniteRunwayUI.Instance.settings.screenResolution.X < 800)
				{
					sideBarGrid.Visible = false;
				}
				else
				{
					sideBarGrid.Visible = !sideBarGrid.Visible;
					Settings.Instance.AlwaysHideSidebar = !sideBarGrid.Visible;
				}
				SideBarVisible = sideBarGrid.Visible;
			};
			// SetBounds sizes both the page and its layout, and the tree is attached only after
			// both are set.
			VerticalAlignment = VerticalAlignment.Stretch;
			HorizontalAlignment = HorizontalAlignment.Stretch;
			ClipChildren = false;
			Bounds = SetBounds;
			Layout.Bounds = SetBounds;
			AddChildControl(layoutRoot);

			// These subscriptions, like the others in Initialize, are added again each time the
			// page rebuilds.
			Services.LiveReplaySystem.LiveReplaySystemData.TimeReset += LiveReplaySystem_TimeReset;
			Services.World.AircraftListReceived += World_AircraftStateUpdateListReceived;

			hudControl.LayoutJogControl.SelectedItemChanged +=
				(sender, args) =>
				{
					// Only index 1 maps to layout 1; every other HUD selection falls back to
					// layout 0.
					if (args.SelectedIndex == 1)
					{
						layoutJogControl.SelectedIndex = 1;
						sideBarGrid.Update(0);
						UpdateLayout(1);
					}
					else
					{
						layoutJogControl.SelectedIndex = 0;
						sideBarGrid.Update(0);
						UpdateLayout(0);
					}
				};

			// Loading a new map stops the standard ATIS.
			InfiniteRunwayUI.Instance.UI.NewMapSelected += () =>
			{
				ATC.ATCNetwork.StopStandardAtis();
			};
			ATC.ATCNetwork.NewAtisReceived += () =>
			{
				// ATIS is spoken only for a live network transceiver and while the full map is
				// closed.
				if (InfiniteRunwayUI.Instance.Services.ATCService.ATCCommunicationChannel.ActiveTransceiver
					       .AtisType == ATC.AtisType.LiveNetwork
					   && this.fullMapGrid.Visible == false)
				{
					// ATIS texts come from two places, the active transceiver and the ATC
					// network's contact list, and each is filtered to the current airport.
					var atis = InfiniteRunwayUI.Instance.Services.ATCService.ATCCommunicationChannel.ActiveTransceiver
						.AtisMessages;
					var contactAtisInformation = ATC.ATCNetwork.Instance.ContactAtisMessages;

					var airportAtisMessages = atis.Where(x => x.StationIdentifier
					    == InfiniteRunwayUI.Instance.Services.ATC.Airport).Select(x => x.AtisMessageContent).ToList();

					// Indexed by DayOfWeek, whose values run from Sunday at 0 to Saturday at 6.
					var week = new List<String> { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday","Saturday"};

					List<String> networkAtisMessages;
					networkAtisMessages = contactAtisInformation.Where(x => x.StationIdentifier
					    == InfiniteRunwayUI.Instance.Services.ATC.Airport).Select(x => x.AtisMessageContent).ToList();

					var activeTransceiverMessage = String.Empty;

					// UTC display keeps the Z suffix; local display replaces it with a signed hhmm
					// offset.
					var hourOffset = "Z";
					if (Settings.Instance.DisplayOptions.TimeDisplayType == TimeDisplayOption.Local)
					{
						// Minutes between UTC and local time, e.g. UTC 14:30 and local 16:00 gives
						// -90 and the suffix +0130; crossing midnight breaks this hour-only
						// arithmetic.
						Int32 difference = (DateTime.UtcNow.Hour - DateTime.Now.Hour) * 60 +
										   (DateTime.UtcNow.Minute - DateTime.Now.Minute);
						// Equal times give a difference of 0, which takes the minus sign and
						// prints -0000.
						hourOffset = (-difference > 0 ? "+" : "-") + (Math.Abs(difference) / 60).ToString().PadLeft(2, '0') +
									 (Math.Abs(difference) % 60).ToString().PadLeft(2, '0');
						if (InfiniteRunwayUI.Instance.Services.World.UserAircraft == null)
						{
							// The date part is a two-digit day, the MonthOfYear name, a four-digit
							// year followed by the offset, then a bar and the weekday name.
							activeTransceiverMessage = DateTime.UtcNow.ToLocalTime().ToString("dd") + " " + ((MonthOfYear)(DateTime.UtcNow.ToLocalTime().Month)) + " " +
													   DateTime.UtcNow.ToLocalTime().Year.ToString().PadLeft(4, '0') + hourOffset + " | " + week[(int)DateTime.UtcNow.ToLocalTime().DayOfWeek];
						}
						else
						{
							DateTime time;
							try
							{
								// Falls back to device local time if the aircraft's location
								// cannot give a local time.
								time = DateTime.UtcNow.LocalTime(InfiniteRunwayUI.Instance.Services.World.UserAircraft.Zulu.Location);
								// LocalTime converts using the user aircraft's location; any
								// exception falls through to the catch below.
								activeTransceiverMessage = time.ToString("dd") + " " + ((MonthOfYear)time.Month) + " " + time.Year.ToString().PadLeft(4, '0') + hourOffset + " | " + week[(int)time.DayOfWeek];
							}
							catch
							{
								time = DateTime.UtcNow.ToLocalTime();
								activeTransceiverMessage = time.ToString("dd") + " " + ((MonthOfYear)time.Month) + " " + time.Year.ToString().PadLeft(4, '0') + hourOffset + " | " + week[(int)time.DayOfWeek];
							}
						}
					}
					else
					{
						if (InfiniteRunwayUI.Instance.Services.World.UserAircraft == null)
						{
							// UTC display uses the current UTC time whether or not a user aircraft
							// exists.
							activeTransceiverMessage = DateTime.UtcNow.ToString("dd") + " " + ((MonthOfYear)DateTime.UtcNow.Month) + " " + DateTime.UtcNow.Year.ToString().PadLeft(4, '0') + hourOffset + " | " + week[(int)DateTime.UtcNow.DayOfWeek];
						}
						else
						{
							DateTime time;
							try
							{
								time = DateTime.UtcNow;
								activeTransceiverMessage = time.ToString("dd") + " " + ((MonthOfYear)time.Month) + " " +
															time.Year.ToString().PadLeft(4, '0') + hourOffset + " | " + week[(int)time.DayOfWeek];
							}
							catch
							{
								time = DateTime.UtcNow;
								activeTransceiverMessage = time.ToString("dd") + " " + ((MonthOfYear)time.Month) + " " +
															time.Year.ToString().PadLeft(4, '0') + hourOffset + " | " + week[(int)time.DayOfWeek];
							}
						}
					}
					// All texts are joined with no separator: the airport ones, then the network
					// ones, then the repeats below.
					var sb = new System.Text.StringBuilder();
					foreach (var q in airportAtisMessages)
					{
						sb.Append(q);
					}
					foreach (var q in networkAtisMessages)
					{
						sb.Append(q);
					}
					// Appends each airport message once for every network message it differs from,
					// so entries can repeat.
					foreach (var q in from w in networkAtisMessages from m in airportAtisMessages where m != w select m)
					{
						sb.Append(q);
					}

					// The spoken text is the airport, the word Atis, the date part and the joined
					// messages.
					activeTransceiverMessage = $"{InfiniteRunwayUI.Instance.Services.ATC.Airport} Atis {activeTransceiverMessage} {sb}";

					// Both branches speak whenever any message exists; the comparison only updates
					// lastAtis.
					if (activeTransceiverMessage != lastAtis)
					{
						if (networkAtisMessages.Count != 0 || airportAtisMessages.Count != 0)
						{
							Audio.SoundEngine.Instance.ATCSpeechService.QueueSpeech(activeTransceiverMessage,
								null, false, false);
						}
						lastAtis = activeTransceiverMessage;
					}
					else if (networkAtisMessages.Count != 0 || airportAtisMessages.Count != 0)
					{
						Audio.SoundEngine.Instance.ATCSpeechService.QueueSpeech(activeTransceiverMessage,
							null, false, false);
					}
				}
			};
			// Sent and received ATC messages both go to the messengers and to both message lists.
			ATC.ATCManager.Instance.MessageSent += ATCManager_MessageSent;
			ATC.ATCManager.Instance.MessageReceived += ATCManager_MessageReceived;
			// Both speech services share a handler that turns the loading bar off.
			Audio.SoundEngine.Instance.SpeechService.SoundPlaying += SpeechService_SoundPlaying;
			Audio.SoundEngine.Instance.ATCSpeechService.SoundPlaying += SpeechService_SoundPlaying;

			// A zero-sized tap target, visible only on screens under 800 pixels wide; a double tap
			// opens the small map and a long press opens the full map.
			var moveAlong = new TappableControl { ParentLayout = this };

			moveAlong.Bounds = new Rectangle(0, 0, 0, 0);
			moveAlong.FingerDoubleTap += Instance_FingerDoubleTap;
			moveAlong.Visible = (InfiniteRunwayUI.Instance.settings.screenResolution.X < 800);

			layoutRoot.AddChildControl(moveAlong);

			information.VerticalAlignment = VerticalAlignment.Top;
			// Height sets x and width sets y: with 1280 by 720 bounds the block goes to 240, 575
			// and is 361 wide and 130 high.
			information.Bounds = new Rectangle(Bounds.Height / 3, Bounds.Width / 2 - 65, Bounds.Width / 3 - 65, 130);
			information.Text = "Hold anywhere on the left side to show HUD.\nDouble-Tap anywhere on the right side to show map.";

			information.BackgroundColor = Colors.Black;
			information.ForegroundColor = Colors.White;
			// Starts fully transparent, with the hint text already set.
			information.Opacity = 0;

			layoutRoot.AddChildControl(information);

			// A long press on the camera jog asks for its context menu, which listBox_LongPress
			// builds.
			cameraJog.ContextMenuRequested += listBox_LongPress;

			moveAlong.LongPress += Instance_LongPress;
			statsButton = new Button
			{
				Parent = this,
				VerticalAlignment = VerticalAlignment.Top,
				BackgroundColor = Color.Black,
				HorizontalAlignment = HorizontalAlignment.Right,
				Content = "Stats",
				Bounds = new Rectangle(0, 0, 50, 26),
				Margin = new Rectangle(10, 7),
				ForegroundColor = Colors.White
			};

			statsButton.ButtonClicked += (sender, e) =>
			{
				if (statsButton.ParentLayout.Root != this)
					return;

				// Clearing initialized makes the page rebuild itself if it is shown again.
				initialized = false;
                // The stats page replaces this one as the page manager's current page.
                UI.PageManager.Instance.CurrentPage = new LiveReplayStatsPage();
			};
			allControlsGrid.Children.Add(statsButton);

			// Same look and size as Stats, with a vertical margin of 37 instead of 7 so that it
			// sits lower.
			atcButton = new Button
			{
				Parent = this,
				VerticalAlignment = VerticalAlignment.Top,
				BackgroundColor = Color.Black,
				HorizontalAlignment = HorizontalAlignment.Right,
				Content = "ATC",
				ForegroundColor = Colors.White,
				Bounds = new Rectangle(0, 0, 50, 26),
				Margin = new Rectangle(10, 37),
			};

			atcButton.ButtonClicked += (sender, e) =>
			{
				if (atcButton.ParentLayout.Root != this)
					return;

				// Cleared for the same reason as in the Stats handler.
				initialized = false;
                UI.PageManager.Instance.CurrentPage = new LiveReplayATCPage();
			};
			allControlsGrid.Children.Add(atcButton);

			// Refreshes the HUD and its layout once the tree is in place.
			UpdateInitialWindowState();
			showSplash = true;
		}

		private void FilteredUsers_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
		{
		}

		/// <summary>
		/// Saving runs on the background dispatcher while the dialog's progress bar reports; the
		/// dialog closes once the work completes.
		/// </summary>
		private async void ScreenshotButton_ButtonClicked(object sender, EventArgs e)
        {
            var waitDialog = new WaitDialog("Saving Screenshot");
            var progress = waitDialog.AddProgressBar();
            await InfiniteRunwayUI.Static.backgroundThreadDispatcher.AddWork(() =>
            {
                Utilities.SaveScreenshot(progress, ref ScreenshotContext);
            });
            waitDialog.Close();
        }

		/// <summary>
		/// Clearing initialized makes the next Render rebuild the whole page under the chosen
		/// layout.
		/// </summary>
		private void LayoutJogControl_SelectedItemChanged(object sender, JogControlItemChangedEventArgs e)
		{
			initialized = false;
			// e.SelectedIndex indexes the three choices set up in Initialize.
			var selectedLayout = Layout.layoutChoices[e.SelectedIndex];
			// The selected choice's UniqueName must parse as an integer or this throws.
			Layout.directionIndex = int.Parse(selectedLayout.UniqueName);
			UpdateLayout(int.Parse(selectedLayout.UniqueName));
		}

		private void listBox_LongPress(object sender, TouchActionEventArgs e)
		{
			if (UI.PageManager.Instance.CurrentPage.Root != this) return;
			// A new menu is built on each long press and stored in contextMenu, replacing any
			// earlier one.
			contextMenu = new UI.ContextMenuEx(cameraJog) { ParentLayout = this };
			// Sorted by descending smallest camera order and inserted at the front, so the lowest
			// order ends up first.
			var cameraContainers =
				Services.LiveReplaySystem.LiveReplaySystemData.cameraList
					.OrderByDescending(x => x.Cameras.Select(y => y.Order).Min())
					.ToList();

			foreach (var q in cameraContainers)
				contextMenu.MenuItems.Insert(0, new UI.ContextMenuItem { name = q.Name ?? q.Cameras.FirstOrDefault()?.TargetCallsign.Callsign ?? "N/A", Tag = q });

			contextMenu.ParentLayout = this;
			contextMenu.ItemClicked += ContextMenu_ItemClicked;
		}

		private void ContextMenu_ItemClicked(object sender, EventArgs e)
		{

			if (contextMenu.SelectedItem != null)
			{
				// Each menu item's Tag holds the CameraContainer it was built from.
				var cam = (Core.CameraContainer)contextMenu.SelectedItem.Tag;
				Services.LiveReplaySystem.LiveReplaySystemData.SelectedCamera = cam;
				// A container with no cameras selects by callsign, asking the network for the
				// aircraft if it is not known locally.
				if (!cam.Cameras.Any())
				{
					var findings = InfiniteRunwayUI.Instance.Services.World.FindAircraft(cam.TargetCallsign);
					if (findings.Count == 0)
						Services.Networking.InformationCenter.RequestAircraft(cam.TargetCallsign);
					else
						hudControl.HUDView.Target = InfiniteRunwayUI.Instance.Services.World.FindAircraft(cam.TargetCallsign).FirstOrDefault();
				}
				else
				{
					Services.World.CoreData.SelectedCamera = cam.Cameras.First();
					// Returning here keeps the context menu open; only the no-camera path closes
					// it below.
					return;
				}

				// Assumes the jog items line up with the camera list; a shorter Items list throws.
				for (int i = 0; i < Services.LiveReplaySystem.LiveReplaySystemData.cameraList.Count; i++)
				{
					if (cameraJog.Items[i].Text == contextMenu.SelectedItem.name)
					{
						cameraJog.SelectedIndex = i;
						break;
					}
				}
			}
			// Removes the menu from the root and clears the field.
			contextMenu.UnParentFromRoot();
			contextMenu = null;
		}

		private void MessagesListBox_ItemClicked(object sender, EventArgs e)
		{
			if (messagesListBox.SelectedItem != null)
			{
				// The as cast leaves Info2 null when the Tag is not an ATCMessage.
				Info2 = messagesListBox.SelectedItem.Tag as ATC.ATCMessage;
			}
		}

		private void FullMessagesListBox_ItemClicked(object sender, EventArgs e)
		{
			if (fullMessagesListBox.SelectedItem != null)
			{
				// Same as MessagesListBox_ItemClicked, but for the full log and setting Info.
				Info = fullMessagesListBox.SelectedItem.Tag as ATC.ATCMessage;
			}
		}

		private void SetCurrentTime(DateTime dateTime)
		{
			// Times later than the ATC zulu local time are ignored.
			if (dateTime > Services.ATC.Zulu.LocalTime)
				return;

			Services.LiveReplaySystem.LiveReplaySystemData.clock.CurrentTime = dateTime;
		}

		private void SpeechService_SoundPlaying(object sender, ATC.SpeechPlayingEventArgs e)
		{
			// Any speech starting on either service ends the indeterminate loading bar.
			UI.IndeterminateLoadingBar = false;
		}

		/// <summary>
		/// Muting saves the current ATC volume and sets it to zero; unmuting restores it and resets
		/// the saved value to zero.
		/// </summary>
		private void UpdateMute(ref bool isMuted,  ref float backupVolume)
		{
			// Flips the caller's flag first; the rest acts on the new value.
			if (isMuted == false)
				isMuted = true;
			else
				isMuted = false;

			Audio.SoundEngine.UsingAudioPipelineATCSpeechService = isMuted;

			// A saved volume of zero is taken to mean none was saved yet.
			if (backupVolume == 0)
				backupVolume = Settings.Instance.ATCVolume;

			if (isMuted)
			{
				// Muting always overwrites the saved volume with the current one, so the zero
				// check above only matters when unmuting: unmuting with nothing saved and a volume
				// of 0.3 saves 0.3, restores 0.3 and resets the saved value to 0.
				backupVolume = Settings.Instance.ATCVolume;
				Settings.Instance.ATCVolume = 0;
			}
			else
			{
				Settings.Instance.ATCVolume = backupVolume;
				backupVolume = 0f;
			}
		}

		/// <summary>
		/// Every layout hides the side bar, the clock and the forward seek button and shows the
		/// mute button; the layouts differ only in how layoutRoot is laid out, and any other index
		/// changes just the tab headers.
		/// </summary>
		private void UpdateLayout(int layoutIndex)
		{
			// Tab headers show only in layout 2.
			tabControl.HideTabHeaders = layoutIndex != 2;
			switch (layoutIndex)
			{
				case 0:
					{
						sideBarGrid.Visible = false;
						SideBarVisible = false;
						layoutRoot.Layout = VerticalLayout.Vertical;
						statsButton.Layout = HorizontalLayout.Right;
						muteATCButton.Visible = true;
						currentTimeTextBlock.Visible = false;
						seekFordwardButton.Visible = false;
						break;
					}
				case 1:
					{
						sideBarGrid.Visible = false;
						SideBarVisible = false;
						layoutRoot.Layout = VerticalLayout.Vertical;
						statsButton.Layout = HorizontalLayout.Right;
						muteATCButton.Visible = true;
						currentTimeTextBlock.Visible = false;
						seekFordwardButton.Visible = false;
						break;
					}
				case 2:
					{
						sideBarGrid.Visible = false;
						SideBarVisible = false;
						layoutRoot.Layout = VerticalLayout.AnchoredLeft;
						statsButton.Layout = HorizontalLayout.Right;
						muteATCButton.Visible = true;
						currentTimeTextBlock.Visible = false;
						seekFordwardButton.Visible = false;
						break;
					}
			}
			// Redraws the mute button's texture after its visibility may have changed.
			muteATCButton.InvalidateTexture();
		}

		public void HandleResize()
        {

        }

		protected override void OnBoundsChanged()
		{
			// ignoreLayoutChanges skips the page resize but children still re-lay out.
			if (!ignoreLayoutChanges)
				Layout.Resize(Bounds);
			foreach (var q in Controls)
				q.Layout.ChildrenResized();
		}

		private void Instance_LongPress(object sender, TouchActionEventArgs e)
		{
			// Ignored until the page is built and while another page is current.
			if (initialized == false)
				return;

			if (UI.PageManager.Instance.CurrentPage.Root != this) return;

			fullMapControl.Visible = true;
			fullMapGrid.Visible = true;

			var waitingDialog = new WaitDialog("Loading Airport", true);
			// Cancelling the wait hides the full map again.
			waitingDialog.cancelled += () =>
			{
				fullMapGrid.Visible = false;
			};
			// In layout 1 the shared HUD is hidden while the full map shows.
			if (Layout.directionIndex == 1) UI.hudControl.Visible = false;
			// Hands fullMapControl to the replay map to load before the wait starts.
			Services.LiveReplaySystem.LiveReplaySystemData.Map.MapControl(fullMapControl);
			// Polls every 200 ms on the dialog's worker until the map's airport controls finish
			// initialising.
			waitingDialog.AddWork(() => { while (fullMapControl.airportControlsInitialized != true) { System.Threading.Thread.Sleep(200); } });
			waitingDialog.ThreadComplete();
		}

		private void Instance_FingerDoubleTap(object sender, TouchActionEventArgs e)
		{
			if (initialized == false)
				return;

			if (UI.PageManager.Instance.CurrentPage.Root != this) return;

			// The small map shows only while the side bar is hidden, and the HUD takes its place
			// otherwise.
			mapControl.Visible = !SideBarVisible;
			// Shows the map grid and hides the log grid before the layout re-runs and the map is
			// drawn once.
			mapGrid.Visible = true;
			messageLogGrid.Visible = false;
			sideBarGrid.Update(0);
			tabControl.TabIndex = 0;

			Layout.ChildrenResized();

			mapControl.Update(0);
			mapControl.Draw();
			// A temporary graphics device and sprite batch draw the map once, and both are
			// disposed right after.
			using (var renderDevice = new Microsoft.Xna.Framework.Graphics.GraphicsDevice(InfiniteRunwayUI.Static.xnaGameInstance.GraphicsDevice.GraphicsDeviceService, new Microsoft.Xna.Framework.Graphics.PresentationParameters()))
			using (var renderSpriteBatch = new Microsoft.Xna.Framework.Graphics.SpriteBatch(InfiniteRunwayUI.Static.xnaGameInstance.GraphicsDevice))
				mapControl.Render(new RenderingContext(renderDevice, renderSpriteBatch));
			// With the side bar hidden, the shared HUD shows only when the small map is not
			// visible.
			if (!SideBarVisible)
				UI.hudControl.Visible = !mapControl.Visible;
			else
				UI.hudControl.Visible = true;
		}

		private void World_AircraftStateUpdateListReceived(object sender, AircraftStateUpdateListEventArgs e)
		{
			// Outside layout 2 the state text is rebuilt from empty on each update.
			if (Layout.directionIndex != 2)
				statesTextBlock.Text = "";
			// The sorted dictionary is rebuilt from scratch, so states missing from this update
			// disappear.
			currentAircraftStateInfos.Clear();
			foreach (var pInfo in e.PolledAircraftStateInfo)
			{
				var state = pInfo.State;

				// The handle lookup throws for handles not in StatesByHandle; a missing path
				// leaves stateInfo at its default, which is Unitless.
				statePathToFriendlyName.TryGetValue(
					StatePathByStateHandle[state],
					out StateInfo stateInfo);

				var info = new ATC.AircraftStateInfo(stateInfo);

				// The guid ties the entry back to its aircraft; the save callback tags that guid.
				info.guid = pInfo.Guid;

				object value;

				if (state.TypedValueType == typeof(double))
					value = pInfo.GetState<float>(state);
				if (state.TypedValueType == typeof(Single))
					value = pInfo.GetState<double>(state);
				else
					value = pInfo.GetState(state);

				var unit = stateInfo.StateUnit;
				// Only feet, feet per minute, kilometres, metres, metres per minute and radians
				// get a suffix; MetersPerSecond and Seconds states print with none.
				switch (unit)
				{
					case StateUnit.Feet:
						info.unitString = "ft";
						break;
					case StateUnit.FeetPerMinute:
						info.unitString = "fpm";
						break;
					case StateUnit.Kilometers:
						info.unitString = "km";
						break;
					case StateUnit.Meters:
						info.unitString = "m";
						break;
					case StateUnit.MetersPerMinute:
						info.unitString = "mpm";
						break;
					case StateUnit.Radians:
						info.unitString = "rad";
						break;
					default:
						info.unitString = "";
						break;
				}

				// Unitless states are stored but not listed in the text block.
				if (stateInfo.StateUnit != StateUnit.Unitless)
				{
					// Listed states are printed as name, scaled value and suffix: a wind direction
					// of 1.5 becomes 1.5 × 180/π, about 85.94, followed by rad, and a null value
					// prints 0.
					currentAircraftStateInfos[state] = info;
					// Values are scaled by the entry's Multiplier and printed with invariant
					// culture so the decimal point does not change with locale.
					statesTextBlock.Text += $"{info.Name}: {(((value != null) ? Convert.ToDouble(value) * stateInfo.Multiplier : 0).ToString(System.Globalization.CultureInfo.InvariantCulture) ?? "N/A")} {info.unitString}\r\n";
				}
				else
				{
					// Unitless states are stored the same way, only without a text line.
					currentAircraftStateInfos[state] = info;
				}
			}
		}

		private void LiveReplaySystem_TimeReset(object sender, ReplayTimeResetEventArgs e)
		{
			// Every tab control must be a Messenger or the cast throws.
			foreach (TabItem q in tabControl.Tabs)
			{
				((Messenger)q.Control).Visible = false;
				((Messenger)q.Control).Update(0);
			}

			messagesListBox.Items.Clear();
			fullMessagesListBox.Items.Clear();
			// After a time reset both logs are emptied and the ATC service resets, so messages can
			// be added again from the new position.
			InfiniteRunwayUI.Instance.Services.ATCService.Reset();
		}

		public override void Dispose()
		{
			// The base class is disposed first, then the page's own controls.
			base.Dispose();
			initialized = false;
			// mapControl is detached from its parent before it is disposed below.
			mapControl.Parent = null;

			foreach (TabItem q in tabControl.Tabs)
				q.Dispose();

			messagesListBox.Dispose();
			statesTextBlock.Dispose();
			cameraJog.Dispose();
			mapControl.Dispose();
			fullMapControl.Dispose();
			fullMapGrid.Dispose();
			// RecordingCallbacks is a shared instance, so disposing it here affects every user of
			// it.
			RecordingCallbacks.Instance.Dispose();
			stateTimer.Dispose();

			// The ATC service is reset last, as on a time reset.
			InfiniteRunwayUI.Instance.Services.ATCService.Reset();
		}

		private void ATCManager_MessageSent(object sender, ATC.ATCMessageReceivedEventArgs e)
		{
			int position = messagesListBox.FirstVisibleItem;
			// FirstOrDefault on no match yields a default pair whose null Value throws, so every
			// message's transceiver needs a messenger.
			Messengers.Where(pair => ATC.ATCVoiceManager.GetTransceiverFromMessage(e.Message) == pair.Key).FirstOrDefault().Value.AddMessage(e.Message.Message, false, e.Message);
			// Rows show the send time shifted to zulu and the text, and keep the message in Tag
			// for selection and removal; BringLast runs on the short list only.
			messagesListBox.Items.Add(new ListBoxItem(Conversions.ShiftToZulu(e.Message.TimeSent).ToStringScreenSize(), e.Message.Message) { Tag = e.Message });
			messagesListBox.BringLast();
			fullMessagesListBox.Items.Add(new ListBoxItem(Conversions.ShiftToZulu(e.Message.TimeSent).ToStringScreenSize(), e.Message.Message) { Tag = e.Message });

			// When ignoreNextMessage is set, this message's text goes into Rejections and the flag
			// clears, so only one message is caught.
			if (ignoreNextMessage)
			{
				Rejections.Add(e.Message.Message);
				ignoreNextMessage = false;
			}
			hudControl.LastMessageLabel.Text = "Last: " + e.Message.Message;
		}

		/// <summary>
		/// Same steps as ATCManager_MessageSent, except that the last-message label is set before
		/// the rejection check.
		/// </summary>
		private void ATCManager_MessageReceived(object sender, ATC.ATCMessageReceivedEventArgs e)
		{
			int position = messagesListBox.FirstVisibleItem;
			Messengers.Where(pair => ATC.ATCVoiceManager.GetTransceiverFromMessage(e.Message) == pair.Key).FirstOrDefault().Value.AddMessage(e.Message.Message, false, e.Message);
			messagesListBox.Items.Add(new ListBoxItem(Conversions.ShiftToZulu(e.Message.TimeSent).ToStringScreenSize(), e.Message.Message) { Tag = e.Message });
			messagesListBox.BringLast();
			fullMessagesListBox.Items.Add(new ListBoxItem(Conversions.ShiftToZulu(e.Message.TimeSent).ToStringScreenSize(), e.Message.Message) { Tag = e.Message });

			hudControl.LastMessageLabel.Text = "Last: " + e.Message.Message;

			if (ignoreNextMessage)
			{
				Rejections.Add(e.Message.Message);
				ignoreNextMessage = false;
			}
		}

		private void ScrollToCurrentMsg()
		{
			// Near the start of a recording every messenger is scrolled to a fixed offset.
			if (ATC.RecordingSystem.Instance.FrameIndex <= 10)
				tabControl.Tabs.Select(x => x.Control as Messenger).ForEach(x => x.messagingArea.ScrollVector = new Vector2(0, Math.Abs(x.messagingArea.Bounds.Height - x.messagingArea.Bounds.Width - x.Bounds.Height)));

			foreach (var q in tabControl.Tabs.Select(x => x.Control as Messenger))
			{
				ListBoxItem item;
				// An empty short list ends the whole method, not just this messenger's pass.
				if (messagesListBox.Items.Any())
					item = messagesListBox.Items.First(x => (ATC.ATCMessage)x.Tag == q.LastMessageDisplayed);
				else
					return;

				var tab = tabControl.Tabs.Select(x => x.Control as Messenger).First(y => y == q);

				if (item != null)
				{
					// Scrolls when the item's position plus the tab height passes the area height:
					// position 500, tab 40, area 400 and absolute y 100 give a scroll of -(500 -
					// 400 + 100 + 40) = -240.
					if (q.messagingArea.GetPositionofObject(item) + tab.Bounds.Height > q.messagingArea.Bounds.Height)
						q.messagingArea.ScrollVector = new Vector2(0, -(q.messagingArea.GetPositionofObject(item) - q.messagingArea.Bounds.Height + q.messagingArea.BoundsAbsolute.Y + tab.Bounds.Height));
				}
			}
		}

		private void PlayPauseButton_ButtonClicked(object sender, EventArgs e)
		{
			if (Services.LiveReplaySystem.LiveReplaySystemData.Paused)
				Services.LiveReplaySystem.LiveReplaySystemData.Paused = false;
			else
				Services.LiveReplaySystem.LiveReplaySystemData.Paused = true;

			// Only pausing stops speech; resuming leaves the speech service to continue on its
			// own.
			if (Services.LiveReplaySystem.LiveReplaySystemData.Paused)
				Audio.SoundEngine.Instance.ATCSpeechService.Pause();

			playPauseButton.Content = Services.LiveReplaySystem.LiveReplaySystemData.Paused ? "Play" : "Pause";
			playPauseButton.FontSize = Services.LiveReplaySystem.LiveReplaySystemData.Paused ? 24 : 16;
			playPauseButton.InvalidateTexture();
		}

		private void Instance_CameraListChanged(object sender, EventArgs e)
		{
			// A camera list change rebuilds the jog items and reselects the world camera.
			CreateCameraList();
		}

		private void CreateCameraList()
		{
			cameraJog.Items.Clear();

			// Same ordering and label fallback as the camera menu built in listBox_LongPress.
			var cameraContainers = InfiniteRunwayUI.Instance.Services.LiveReplaySystem.LiveReplaySystemData.cameraList.OrderByDescending(x => x.Cameras.Select(y => y.Order).Min()).ToList();

			foreach (var q in cameraContainers)
				cameraJog.Items.Insert(0, new JogControlItem { Text = q.Name ?? q.Cameras.FirstOrDefault()?.TargetCallsign.Callsign ?? "N/A", Tag = q });
			// Uses SelectedCameraIndex into the unsorted camera list, and First throws if that
			// container has no cameras.
			InfiniteRunwayUI.Instance.Services.World.CoreData.SelectedCamera = Services.LiveReplaySystem.LiveReplaySystemData.cameraList
				[InfiniteRunwayUI.Instance.Services.World.CoreData.SelectedCameraIndex].Cameras.First();
			var container = Services.LiveReplaySystem.LiveReplaySystemData.SelectedCamera;
		}

		private void InitializeCameraButton()
        {
        }

		private void Instance_CameraChanged(object sender, EventArgs e)
		{
			// The replay's selected container follows the world's camera index into the unsorted
			// camera list.
			InfiniteRunwayUI.Instance.Services.LiveReplaySystem.LiveReplaySystemData.SelectedCamera = InfiniteRunwayUI.Instance.Services.LiveReplaySystem.LiveReplaySystemData.cameraList[InfiniteRunwayUI.Instance.Services.World.CoreData.SelectedCameraIndex];
		}

		private void UpdateHudStatus()
		{
			// hudControl is null until Initialize has run, and Update calls this every frame.
			if (hudControl != null)
			{
				hudControl.Update(0);
				hudControl.Layout.ChildrenResized();
			}
		}

		private void UpdateInitialWindowState()
		{
			UpdateHudStatus();
		}

		private void AddMessageLogItems()
		{
			// No message log means nothing is added.
			if (InfiniteRunwayUI.Instance.Services.LiveReplaySystem.LiveReplaySystemData.MessageLog != null)
			{
				int position = messagesListBox.FirstVisibleItem;
				// Skips messages already in the short list, matched by the same message object
				// with the same text.
				foreach (ATC.ATCMessage message in
					InfiniteRunwayUI.Instance.Services.LiveReplaySystem.LiveReplaySystemData.MessageLog.Where(
						message => messagesListBox.Items.Contains(messagesListBox.Items.FirstOrDefault(x => (ATC.ATCMessage)x.Tag == message && message.Message == ((ATC.ATCMessage)x.Tag).Message)) == false))
				{
					Messengers.Where(pair => ATC.ATCVoiceManager.GetTransceiverFromMessage(message) == pair.Key).FirstOrDefault().Value.AddMessage(message.Message, false, message);
					// The short list gets each message at the front while the full list gets it at
					// the end, so the two show them in opposite order.
					messagesListBox.Items.Insert(0, new ListBoxItem(Conversions.ShiftToZulu(message.TimeSent).ToStringScreenSize(), message.Message) { Tag = message });
					messagesListBox.BringLast();
					fullMessagesListBox.Items.Add(new ListBoxItem(Conversions.ShiftToZulu(message.TimeSent).ToStringScreenSize(), message.Message) { Tag = message });
					// The label ends on the last message added in this loop.
					hudControl.LastMessageLabel.Text = "Last: " + message.Message;
				}

			}
		}

		public override void Render(RenderingContext context)
		{
    		// Initialization is deferred to the first render while this page is current, when the
    		// page manager and layout exist.
    		if (!initialized)
    		{
				if (PageManager.Instance.CurrentPage != this)
					return;
				initialized = true;
                Initialize();
    		}

            // The drawer's menu items are refreshed every frame before drawing.
            UI.SideDrawerControl.Instance.RefreshMenuItems();

			// Refreshes the callsigns of networked aircraft each frame for the speech service.
			Audio.SoundEngine.Instance.ATCSpeechService.PlayerCallsigns = (from obj in Services.World.Aircraft where obj.NetworkId != 0 select obj.FlightPlanItem.Callsign).ToArray();
            base.Render(context);
		}

		private bool lastPausedState;
		/// <summary>
		/// Handed to MenuPage when the menu opens, along with SetPauseState.
		/// </summary>
		private bool pauseStateToRestore;
		private Button screenshotButton;
		private Button menuButton;

		public override void Update(float p)
		{
			// Weather updates only once the renderer has a game time.
			if (Services.Rendering.GameTime != null)
				Plugins.SimConnect.WeatherSimConnect.Instance.Update(Services.Rendering.GameTime);
			base.Update(p);

			if (Keyboard.KeyPressed(OpenTK.Input.Key.P))
			{
				// P triggers the play/pause button through Press.
				playPauseButton.Press();
			}
			if (Keyboard.KeyPressed(OpenTK.Input.Key.M))
			{
				if (ATC.RecordingSystem.Instance.PlayState == ATC.VideoPlayState.Paused ||
					ATC.RecordingSystem.Instance.PlayState == ATC.VideoPlayState.Rewind ||
					ATC.RecordingSystem.Instance.PlayState == ATC.VideoPlayState.FastForward)
				{
					// Frame stepping by key works only while paused, rewinding or fast-forwarding.
					ATC.RecordingSystem.Instance.FrameIndex++;
				}
			}
			if (Keyboard.KeyPressed(OpenTK.Input.Key.N))
			{
				if (ATC.RecordingSystem.Instance.PlayState == ATC.VideoPlayState.Paused ||
					ATC.RecordingSystem.Instance.PlayState == ATC.VideoPlayState.Rewind ||
					ATC.RecordingSystem.Instance.PlayState == ATC.VideoPlayState.FastForward)
				{
					// N steps one frame back under the same play states as M.
					ATC.RecordingSystem.Instance.FrameIndex--;
				}
			}
			if (Keyboard.KeyPressed(OpenTK.Input.Key.X))
			{
				// X toggles the short list, though the message block below sets its visibility
				// again whenever messageSource is not null.
				if (messagesListBox.Visible)
				{
					messagesListBox.Visible = false;
				}
				else
				{
					messagesListBox.Visible = true;
				}
			}

			if (Keyboard.KeyPressed(Settings.Instance.GesturesKeys.ToggleSideBar))
			{
				UI.SideBarVisible = !UI.SideBarVisible;
				sideBarGrid.Visible = UI.SideBarVisible;
				// Stores under AlwaysHideSidebar whether the side bar is now hidden.
				Settings.Instance.AlwaysHideSidebar = !UI.SideBarVisible;
			}
			UpdateHudStatus();

			// Messages come from the recording when it holds ATC data, else from the replay's
			// message log.
			var messageSource = ATC.RecordingSystem.Instance.AvailableData.Contains(ATC.RecordingDataType.ATC) == false ? InfiniteRunwayUI.Instance.Services.LiveReplaySystem.LiveReplaySystemData.MessageLog : ATC.RecordingSystem.Instance.ATCMessages.ToList();

			// Rows whose tagged message is no longer in the source are collected first, then
			// removed together with their messenger copies.
			var toRemove = (from item in messagesListBox.Items where item.Tag as ATC.ATCMessage != null && !messageSource.Contains(item.Tag as ATC.ATCMessage) select item).ToList();

			bool updated = false;
			foreach (var item in toRemove)
			{
				foreach (var pair in Messengers)
				{
					// Iterates a copy so matching messages can be removed from the collection.
					foreach (MessengerMessage message in Messengers[pair.Key].withOutgoing.Messages.ToList())
					{
						// Messenger messages are matched to the row by comparing their Message
						// with the row's Text, so every copy with that text is removed.
						if (message.Message == item.Text)
							Messengers[pair.Key].RemoveMessage(message);
					}
				}
				messagesListBox.Items.Remove(item);
				updated = true;
			}
			if (updated)
				messagesListBox.BringLast();

			if (messageSource != null)
			{
				// While paused the full log shows and the short list hides; otherwise the reverse.
				fullMessagesListBox.Visible = ATC.RecordingSystem.Instance.PlayState == ATC.VideoPlayState.Paused;
				messageLogGrid.Visible = !SideBarVisible && mapControl.Visible == false;
				if (ATC.RecordingSystem.Instance.PlayState == ATC.VideoPlayState.Paused)
				{
					messagesListBox.Visible = false;
				}
				else
				{
					messagesListBox.Visible = true;
					fullMessagesListBox.Visible = false;
				}
				// Messenger messages whose ATC message has left the source are dropped; First
				// throws if a message's transceiver has no messenger.
				foreach (MessengerMessage message in Messengers.SelectMany(messenger => messenger.Value.withOutgoing.Messages).Where(obj => messageSource.Contains(obj.AtcMessage) == false).ToList())
				{
					var messenger = Messengers.Where(x => ATC.ATCVoiceManager.GetTransceiverFromMessage(message.AtcMessage) == x.Key).First();
					messenger.Value.RemoveMessage(message);
				}
			}

			// Retargets the HUD and the world camera when the selected camera follows a different
			// callsign.
			if (Services.LiveReplaySystem.LiveReplaySystemData.SelectedCamera != null && hudControl.HUDView.Target?.FlightPlanItem.Callsign != Services.LiveReplaySystem.LiveReplaySystemData.SelectedCamera.TargetCallsign.Callsign)
			{
				// FirstOrDefault leaves the HUD without a target when the callsign is not found,
				// so the check repeats on the next frame.
				hudControl.HUDView.Target = InfiniteRunwayUI.Instance.Services.World.FindAircraft(Services.LiveReplaySystem.LiveReplaySystemData.SelectedCamera.TargetCallsign).FirstOrDefault();
				if (Services.LiveReplaySystem.LiveReplaySystemData.SelectedCamera.Cameras.Any())
					InfiniteRunwayUI.Instance.Services.World.CoreData.SelectedCamera = Services.LiveReplaySystem.LiveReplaySystemData.SelectedCamera.Cameras.First();
			}

			if (Services.World.CoreData.SelectedCamera == null)
			{
				// The flag guards against selection-change handling while the jog is synced from
				// the world index.
				disableSelectionChangeUpdates = true;
				cameraJog.SelectedIndex = InfiniteRunwayUI.Instance.Services.World.CoreData.SelectedCameraIndex;
				disableSelectionChangeUpdates = false;
			}

		}

		/// <summary>
		/// Display data per state path; any field an entry leaves unset keeps its default, such as
		/// a null Name.
		/// </summary>
		private struct StateInfo
		{
			public string Name;
			public StateUnit StateUnit;
			public Type StateType;
			public double Multiplier;
		}

		/// <summary>
		/// Units a state value may carry; the aircraft state handler maps only a few of them to a
		/// suffix.
		/// </summary>
		public enum StateUnit
		{
			/// <summary>
			/// Its value is 0, so any StateInfo that sets no StateUnit, such as the gForce or Fuel
			/// entries, counts as Unitless and is stored but not listed.
			/// </summary>
			Unitless,
			Boolean,

			Centimeters,
			Meters,
			MetersPerMinute,
			MetersPerSecond,
			Kilometers,
			Feet,
			FeetPerMinute,
			FeetPerSecond,
			Radians,
			Degrees,
			Seconds,
			Milliseconds,
			Minutes,
			Hours,
			Days,

			Frequency,
		}
	}
}
