/*
 * A controller's page that lays out a flight list, a job board, a tower view, one tab per
 * controlled position and a camera jog. The constructor only builds these controls. The real setup
 * (Initialize) runs on the first Update while world is still null. It reads the parent's world,
 * collects the distinct zoned frequencies of the job board's entity jobs, adds one
 * ATCEntityControl tab per frequency in type order, then fills each tab's frequency lines through
 * TuneToFrequencies. Job board selections drive tuning, map display or tab choice, and tab changes
 * decide which position control is visible. The World_ handlers route messages and tuning
 * confirmations to the matching controls and the job board.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.UI;
using RenleLix.Cloud.Multiplayer.Shared;
using Logger = Alvatec.InfiniteRunway.Core.SimLogger;
using Navigator = Alvatec.InfiniteRunway.AlvatecNavigator;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
	partial class AirTrafficControllerPage : Grid
	{
	    private TabControl atcTabControl;
	    private WorldEntity entity;

	    private NetworkedATCWorld world;
	    private List<FrequencyInfo> tunedFrequencies;

		private Grid towerViewGrid;
		private List<ATCEntityControlBase> atcEntityControls;

		private UIControl layoutRoot;

		private ATCIncomingFlightsControl incomingFlightsControl;
	    private ATCJobBoardControl atcStatusControl;
	    private JogControl cameraJog;

	    /// <summary>
	    /// Raised only around HandleMessage in World_MessageReceived, so selection changes the job
	    /// board makes while handling a message do not re-run tuning or tab selection.
	    /// </summary>
	    private bool disableSelectionChangeUpdates = false;

		private Stopwatch idleTimer = new Stopwatch();
		private bool timeoutWarningShown = false;

		public AirTrafficControllerPage ()
		{
		    layoutRoot = new UIControl ();
			// The layout root follows the page's Width and Height through bindings.
			// OnBoundsChanged also uses it as the sign that construction has got this far.
			layoutRoot.Bind (WidthProperty, "Width");
			layoutRoot.Bind (HeightProperty, "Height");

		    this.Background = Color.Black;

		    // The page's controls: the flight list and job board of the left column, the tower
		    // view and the positions' tabs; its setup (Initialize) runs once it is on a page.
		    incomingFlightsControl = new ATCIncomingFlightsControl ();
		    atcStatusControl = new ATCJobBoardControl ();
		    // atcStatusControl_JobBoardRefreshed has an empty body, so refreshes currently trigger
		    // nothing on this page.
		    atcStatusControl.JobBoardRefreshed += atcStatusControl_JobBoardRefreshed;
		    towerViewGrid = new Grid ();
		    atcTabControl = new TabControl ();
		    // Switching tabs changes which position control is visible and rebuilds the camera
		    // jog.
		    atcTabControl.SelectedTabChanged += atcTabControl_SelectedTabChanged;
		    AddItem (atcTabControl);
		    // RefreshBounds sets cameraJog.Frame without a null check, so the jog has to exist
		    // before any resize reaches it.
		    InitializeCameraButton ();
		}

		public override void Render(RenderingContext context)
		{
            base.Render (context);
        }

		private void RefreshBounds() {
		    // The left column is 320 px wide, and the job board is 53 px shorter than the page.
		    // The tower view fills the rest from x = 320, and the tabs start at x = 535. For
		    // example, at 1280 px wide the tower view is 960 px wide and the tabs 745 px.
		    incomingFlightsControl.Bounds = new Rectangle(0, 0, 320, (int)Height);
		    atcStatusControl.Bounds = new Rectangle(0, 0, 320, (int)Height - 53);

		    towerViewGrid.Bounds = new Rectangle (320, 0, (int)Width - 320, (int)Height);
            atcTabControl.Bounds = new Rectangle (535, 0, (int)Width - 535, (int)Height);

		    // A 160 x 160 jog in the top-right corner, 60 px down. At 1280 px wide it starts at x
		    // = 1120.
		    cameraJog.Frame = new Rectangle ((int)Width - 160, 60, 160, 160);
		}

	    private void Initialize()
	    {
	        // A warning shown once during setup when the speed unit is KIAS; setup then carries
	        // on.
	        if (Settings.Instance.UnitSpeedType == SpeedUnitType.KIAS)
	            ModalAlert.Show(
	                "You are current using Knots Indicated Airspeed in the Imperial Unit Set. E-Jets do not have a standard KIAS readout and will not be visible under these settings. If you would like to see E-Jet traffic, switch your Unit Set to Metric or change the Imperial Unit Speed Type to Knots True Air Speed.");

	        // This assignment is also the flag Update checks. Once world is set, Initialize is not
	        // called again.
	        world = Parent.World as NetworkedATCWorld;
	        tunedFrequencies = world.TunedFrequencies;
	        
			var jobBoard = world.ATCJobBoard;
            atcStatusControl.JobBoard = jobBoard;
			atcStatusControl.SelectionStateChanged += atcStatusControl_SelectedItemChanged;

	        // Nothing is waiting for a tuning confirmation at start. "Tune" on the job board sets
	        // this and a confirmation clears it.
	        atcStatusControl.IsPending = false;

	        var towerFrequencies = new List<Frequency>();

	        if (jobBoard.Count > 0) {
	            // Jobs that are not ATCEntityJob are skipped. Each entity and zone gives one
	            // frequency, added only once, so two jobs on the same position share a tab.
	            for (var i = 0; i < jobBoard.Count; i++) {
                    var job = jobBoard.ControlledJobs[i] as ATCEntityJob;
                    if (job == null)
                        continue;

	                var frequency = Frequency.GetZonedFrequency(job.Entity, job.Zone);
                    towerFrequencies.AddIfNotExists(frequency);

                    var type = frequency.Type;
	                // For every controller type the job's entity is remembered, and a later match
	                // overwrites an earlier one. AddControlledEntity uses this entity to work out
	                // one of its constructor arguments.
	                switch (type) {
	                    case ATCEntityType.Clearance:
	                    case ATCEntityType.Ground:
	                    case ATCEntityType.Tower:
                        case ATCEntityType.Departure:
                    case ATCEntityType.Approach:
	                        entity = job.Entity;
	                        continue;
	                    default:
	                        continue;
	                }
	            }
	        }

	        AddItem(incomingFlightsControl);
	        towerViewGrid = new Grid();
	        // The list must exist before AddControlledEntity appends to it in the loop below.
	        atcEntityControls = new List<ATCEntityControlBase>();
	        // Tabs are added in ascending frequency type, so the first tab is the position with
	        // the lowest type value.
	        foreach (var freq in towerFrequencies.OrderBy(x =>x.Type))
	        {
	            AddControlledEntity(freq, world.Location);
	        }

	        // Runs after the tabs exist, because TuneToFrequencies returns at once while there are
	        // no entity controls.
	        TuneToFrequencies();

	        // atcEntityControls[0] exists here because every collected frequency added one
	        // control.
	        if (towerFrequencies.Count > 0)
	            atcTabControl.SelectedControl = atcEntityControls[0];
            
            InitializeCameraButton();
	    }

	    private void atcStatusControl_SelectedItemChanged(object sender, EventArgs e) {
	        if (disableSelectionChangeUpdates)
	            return;

	        // The sender carries the command word, which is "Tune", "Map" or "Select". Any other
	        // sender leaves only the auto-tune switch turned off.
	        var message = sender as string;
	        atcStatusControl.AutoTuneFrequency = false;
	        var port = atcStatusControl.SelectedItem as NetworkedAircraft;
            var entityJob = atcStatusControl.SelectedItem as ATCEntityJob;

            // Auto-tune stays off and IsPending stays set until a tuning confirmation for a known
            // position turns them back.
            if (message == "Tune" && port != null) {
	            atcStatusControl.IsPending = true;
	            NavigationPage.TuneToFrequency(port.Frequency);
	        }else if (message == "Map" && port != null) {
	            NavigationPage.ShowMapLocation (port.Name);
	            NavigationPage.CenterAircraft (port);
	        }
	        else if (message == "Select") {
	            if (entityJob != null) {
	                var id = entityJob != null ? Frequency.IDFromEntityZone(entityJob.Entity, entityJob.Zone) : "";
	                // AddControlledEntity adds each control to this list and to the tab control in
	                // the same order, so the list index doubles as the tab index. An id with no
	                // tab changes nothing.
	                var index = atcEntityControls.FindIndex(x => x.ID == id);
	                if (index >= 0)
	                    atcTabControl.SelectedIndex = index;
	            }
	        }
	    }

	    void atcStatusControl_JobBoardRefreshed(object sender, EventArgs e)
	    {
            
        }

	    /// <summary>
	    /// Each call builds a new JogControl with the four items and its handler and puts it in
	    /// cameraJog. The page calls this on construction, on setup, on tab changes and on tuning
	    /// confirmations.
	    /// </summary>
	    private void InitializeCameraButton()
	    {
            var jogItems = new List<string>();
            jogItems.Add("Position");
            jogItems.Add("Sightline");
            jogItems.Add("Azimuth");
            jogItems.Add("Elevation");
            cameraJog = new JogControl(jogItems);
            cameraJog.Minimap.Markers.Add(new MapMarker(){Name = ""});
            cameraJog.CornerRadius = 5;
            cameraJog.ButtonBorderColor = Color.White;
            cameraJog.MapBorderColor = Color.White;
            cameraJog.BorderColor = Color.White.MultiplyAlpha(Settings.Instance.Opacity/2);
            cameraJog.PaddingColor = Color.Black.MultiplyAlpha(Settings.Instance.Opacity/4);
            cameraJog.ButtonSize = 20;
            cameraJog.ButtonPadding = 0;
            cameraJog.ItemChanged += CameraJogOnItemChanged;
            cameraJog.UpdateChevrons();
        }

        /// <summary>
        /// Confirmations without a frequency, or for a frequency with no tab on this page, are
        /// ignored, and the pending state stays set. Otherwise the tabs are retuned, auto-tune is
        /// turned back on, and the Position item gets an icon for the aircraft when that aircraft
        /// is found by callsign.
        /// </summary>
        private void World_ATCFrequencyTuningConfirmationReceived(object sender, ATCFrequencyTuningConfirmationEventArgs e) {
            var frequency = e.Frequency;

            if (frequency == null)
                return;

            var eventAircraft = world.NetworkedAircraft.Find(x => x.Callsign == e.Frequency.Callsign);

		    var entityControl = atcEntityControls.FirstOrDefault(x => x.ID == frequency.ID);
            if (entityControl == null)
				return;
			
			TuneToFrequencies ();
            atcStatusControl.AutoTuneFrequency = true;
            atcStatusControl.IsPending = false;

            if (eventAircraft !=null)
	            cameraJog.GetItem("Position").MarkerImage =
	                new FlightIcon(eventAircraft.FlightRule, eventAircraft.Size, Color.Black, Color.White, Color.Yellow);

            // A new facility is announced with an alert, and the aircraft is selected on the job
            // board. When the alert closes, the page either rebuilds the jog (the tab is already
            // selected) or selects the tab, whose change handler rebuilds it. It then opens the
            // aircraft's detail popup.
            if (e.FacilityAdded)
            {
                var alert = ModalAlert.Show(
                    "Using " + Frequency.FromZonedFrequency(frequency).FrequencyFormatted + " to communicate with aircraft " +
                    e.Frequency.Callsign + ".", "OK");

	            atcStatusControl.SelectedItem = eventAircraft;
				
                alert.Completed += res => {
                    if (atcTabControl.SelectedControl == entityControl)
                        InitializeCameraButton();
                    else
                        atcTabControl.SelectedControl = entityControl;

                    var detailPage = new AircraftDetailPage(frequency.Callsign);
                    detailPage.SizeMode = UIComponentSizeMode.Popup;
                    Navigator.PushModalPage(detailPage);
                };
            }
        }

		private void atcTabControl_SelectedTabChanged(object sender, EventArgs e) {
			// An entity tab that is not visible is left as it is. Any other kind of tab goes to
			// the tower view branch below.
			if (atcTabControl.SelectedControl is ATCEntityControlBase) {
				var tab = (ATCEntityControlBase)atcTabControl.SelectedControl;
				if (tab.Visible) {
				    incomingFlightsControl.SelectedEntityControl = tab;
					towerViewGrid.Visible = false;

					// Only the chosen control stays visible, and every control is updated once
					// with 0 so its visibility takes effect. The job board receives the chosen
					// control's error count.
					for(int i = 0, c = atcEntityControls.Count; i < c; i ++) {
						var atcControl = atcEntityControls[i];
						atcControl.Visible = atcControl == tab;
						atcControl.Update (0);

						if (atcControl == tab)
						    atcStatusControl.HandleTabPageChanged(atcControl.ErrorCount);
					}

                    InitializeCameraButton();
				}
				return;
			}

            // Without a position tab the flight list is cleared of its position and the tower view
            // is shown.
            incomingFlightsControl.SelectedEntityControl = null;
			towerViewGrid.Visible = true;
            InitializeCameraButton();
		}

		private void towerViewGrid_Tapped(object sender, EventArgs e) {
			// Tapping the tower view returns to the first tab.
			atcTabControl.SelectedTabIndex = 0;
		}

	    void World_ConnectionEstablished(object sender, EventArgs e)
	    {
	    }

		private void TuneToFrequencies ()
		{
		    var jobBoard = world.ATCJobBoard;
		    // Nothing is done before setup has made tabs, or while the job board is empty.
		    if (atcEntityControls == null || atcEntityControls.Count == 0 ||
		        jobBoard.Count == 0)
		        return;
            
			for (int j = 0, d = atcEntityControls.Count; j < d; j++) {
				var atcControl = atcEntityControls [j];
				var frequencyInfos = atcControl.FrequencyInfos;

				IEnumerable<FrequencyInfo> callsigns = null, ctafCallsigns = null;

                // Each tab's Unicom and CTAF frequency entries come from the job board for that
                // tab's entity.
                callsigns = jobBoard.GetFrequencyInfos (atcControl.WorldEntity, AtcZone.Unicom).ToList();
                ctafCallsigns = jobBoard.GetFrequencyInfos(atcControl.WorldEntity, AtcZone.Ctaf).ToList();

			    var callsignArray = callsigns.ToArray();
				for (int i = 0, c =  frequencyInfos.Length; i < c; i++) {
				    // Only the first line, and only when Unicom entries exist, looks for the entry
				    // called "CTAF"; other lines get a new empty FrequencyInfo. If the first line
				    // finds no such entry, that line is skipped.
				    var foundUnicom = callsignArray.Length > 0 && i == 0
				        ? callsignArray.FirstOrDefault(x => x.Callsign == "CTAF")
				        : new FrequencyInfo();

				    if (foundUnicom == null)
				        continue;

				    if (ctafCallsigns != null)
				    {
					    var foundCtaf = ctafCallsigns.FirstOrDefault (x => x.Callsign == "CTAF");
					    // The CTAF label is the CTAF entry's callsign when one exists. Otherwise
					    // it is the entity name plus " TOWER", so an entity named Oakridge gives
					    // "Oakridge TOWER".
					    frequencyInfos [i].SetCtaf (foundCtaf != null ? foundCtaf.Callsign : atcControl.WorldEntity.Name + " TOWER");
                    }
				    var frequency = Frequency.FromZonedFrequency(foundUnicom);
				    frequencyInfos [i].SetInfo (Frequency.FromZonedFrequency(foundUnicom).FrequencyFormatted, foundUnicom.Callsign);
                    // The line's frequency is added to the tuned list only when the list does not
                    // already hold it.
                    tunedFrequencies.AddIfNotExists(frequency);
				}
			}
		}


		private void AddControlledEntity(Frequency frequency, Coordinate location)
		{
			var airportDefinition = World.Airports.Find(frequency.AirportId);
		    var zone = frequency.Zone;
            // For a satellite zone the tab is named after the airport found by id, or the
            // frequency's callsign when there is none, and its callsign ends in " SATELLITE". For
            // example, airport Oakridge gives "Oakridge SATELLITE". For any other zone the
            // frequency's name is used with " TOWER".
            var zoneString = zone == AtcZone.Satellite ? "SATELLITE" : "TOWER";
            
			var name = zone == AtcZone.Satellite ? airportDefinition != null ? airportDefinition.Name : frequency.Callsign : frequency.Name;
		    var callsignBase = zone == AtcZone.Satellite && airportDefinition != null ? airportDefinition.Name : name;
			var callsign = callsignBase + " " + zoneString;
			var serverLocation = new Coordinate(frequency.Latitude, frequency.Longitude, (float)frequency.Altitude);
		    var madeMistakes = frequency.MadeMistakes;
			// The flag argument is true when setup remembered no entity, or when that entity's id
			// for this zone equals this frequency's id.
			var entityControl = new ATCEntityControl(world, frequency.ID, frequency.Type, name, callsign,
                NavigationPage.GetTexture(null), serverLocation, this.entity == null || Frequency.IDFromEntityZone(this.entity, frequency.Zone) == frequency.ID, madeMistakes);

			atcEntityControls.Add(entityControl);
			// Added to both lists in the same order, which atcStatusControl_SelectedItemChanged
			// relies on to map list indexes to tabs.
			atcTabControl.Add(entityControl);
		}

        public override void Dispose()
        {
            // The jog is disposed and the field cleared before the base dispose runs.
            if (this.cameraJog != null)
                this.cameraJog.Dispose();
            this.cameraJog = null;

            base.Dispose();
        }

        private void World_MessageSent(object sender, ATCMessageReceivedEventArgs e)
        {
            // Any sent message plays the contact-frequency sound effect once, without looping.
            Globals.PlaySound("libs/ContactFrequency.m4a", SoundType.Effect, false, false);
        }

		private void World_MessageReceived(object sender, ATCMessageReceivedEventArgs e)
		{
            var message = e.Message;
			// Every tab whose ID equals the message's target is checked. Within it, the frequency
			// line whose name or callsign equals the sender's frequency gets the message.
			foreach(var entity in atcEntityControls) {
				if (entity.ID == message.To) {
					var frequency = entity.FrequencyInfos.FirstOrDefault (x =>
					    x.Name == message.FromWorldFrequency || x.Callsign == message.FromWorldFrequency);

					// Unknown frequency for this tower/airport
					if (frequency == null)
						continue;

					frequency.AddMessage (message);
					// When a job on the sender's frequency exists, selection updates are switched
					// off while the job board handles the message. The flag is cleared afterwards
					// in every case.
					var facility = world.ATCJobBoard.Jobs.FirstOrDefault(x => x.ZonedFrequency == message.FromWorldFrequency);
					if (facility != null)
					    disableSelectionChangeUpdates = true;
                    atcStatusControl.HandleMessage(message, e.Aircraft, facility, incomingFlightsControl);
				    disableSelectionChangeUpdates = false;
				}
			}
		}

		public void LogMessage(MessageBase msg)
		{
			// The line is built from the upper-cased message type, then the details that type
			// carries, then an options count. For example, a radar contact with two options reads
			// "RADARCONTACT: <units> from <VOR> (2 Options)".
			var sb = new System.Text.StringBuilder ();
			sb.Append (msg.MessageType.ToString ().ToUpperInvariant ());
			if (msg.MessageType == MessageType.Text)
				sb.Append (": " + ((TextMessage)msg).Content + " CODE: " + ((TextMessage)msg).Base36Code);
			if ((msg.MessageType == MessageType.RequestLanding) || 
				(msg.MessageType == MessageType.RequestTakeoff) || 
				(msg.MessageType == MessageType.RequestPushback) || 
				(msg.MessageType == MessageType.RequestHoldShort) || 
				(msg.MessageType == MessageType.RequestTaxi) || 
				(msg.MessageType == MessageType.VectorRequest) || 
				(msg.MessageType == MessageType.RequestDeparture) || 
				(msg.MessageType == MessageType.UnableVectorDirection) || 
				(msg.MessageType == MessageType.RequestRerouteToStar) || 
				(msg.MessageType == MessageType.FlightFollowingRequest) || 
				(msg.MessageType == MessageType.SquawkReadback) || 
				(msg.MessageType == MessageType.NewDestination))

				sb.Append (": " + msg.MessageString);
			if (msg.MessageType == MessageType.RadarContact)
				sb.Append (": " + ((RadarContactMessage)msg).Units + " from " + ((RadarContactMessage)msg).VORName);
			if (msg.Options.Length > 0)
				sb.Append (" (" + msg.Options.Length + " Options)");
		}

		public override void Update(float p)
		{
			// Setup runs lazily here because Initialize needs Parent.World, which the constructor
			// cannot reach.
			if (world == null)
				Initialize ();
			base.Update(p);
		    // The flight list's error count is the sum over all position tabs. It relies on setup
		    // having created the list.
		    incomingFlightsControl.ErrorCount = atcEntityControls.Sum(x => x.ErrorCount);
		}

		public void HandleResize()
		{
			RefreshBounds();


		}

		protected override void OnBoundsChanged()
		{
			base.OnBoundsChanged();
			// The base constructor sizes the page before this constructor has made its controls.
			if (layoutRoot == null)
				return;
			// The layout root is kept at the page's full size before the child bounds are
			// recomputed.
			layoutRoot.Bounds = new Rectangle(0, 0, (int)Bounds.Width, (int)Bounds.Height);
			HandleResize();
		}

        private void CameraJogOnItemChanged(object sender, JogControlItemChangedEventArgs e)
        {
            var item = cameraJog.SelectedItem;
	        // With no selected jog item, nothing happens.
	        if (item == null)
		        return;

	        // Position tunes to the aircraft selected on the job board; with none selected, or for
	        // the other items, only a log line is written.
	        var port = atcStatusControl.SelectedItem as NetworkedAircraft;
            if (e.Item.Name == "Position" && port != null) {
                NavigationPage.TuneToFrequency(port.Frequency);
            }
            else
                Logger.Log(item.Name + ": " + e.Item.Name);
        }
	}
}
