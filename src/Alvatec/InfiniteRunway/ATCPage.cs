/*
 * Builds the air-traffic-control page of the HUD: a message-log area with a connect button, and a
 * side column with camera buttons, a follow-pilot checkbox, a list of aircraft and server
 * statistics. Pressing the connect button opens an input alert. Confirming it loads the world
 * settings from disk, assigns a new World to ATCManager.Current, subscribes this page to the
 * world's events and starts the connection. World and manager events queue their work through
 * MainGame.Current.Schedule, and that work rebuilds the aircraft list or appends to the capped
 * message log. Dispose undoes the subscriptions, disconnects and stops the world, and clears the
 * manager, so the page must be disposed before it is dropped.
 */
using System;
using Microsoft.Xna.Framework;
using Alvatec.InfiniteRunway.ATC;
using RenleLix.Cloud.Multiplayer.Shared;
using StackPanel = Alvatec.InfiniteRunway.FlowLayoutControl;
using StackOrientation = Alvatec.InfiniteRunway.Orientation;
using Alvatec.Framework;
using System.Collections.Generic;
using System.Linq;

namespace Alvatec.InfiniteRunway
{
	public class ATCPage:HUDPageBase
	{

		TextBlock logTextBlock;
		MessageEntriesListBox entriesListBox;
		ListBox logListBox;
		/// <summary>
		/// Upper bound on messageLog; LogMessage evicts the oldest entries to stay within it.
		/// </summary>
		const int messageLogCapacity=100;
		List<MessageBase> messageLog = new List<MessageBase>();
		TextBlock networkStatisticsTextBlock;
		ListBox aircraftList;
		/// <summary>
		/// Minimum game-time gap in seconds between aircraft-list rebuilds triggered by entity
		/// updates.
		/// </summary>
		const float aircraftListUpdateTimeInterval = 5F;
		/// <summary>
		/// Game time in seconds of the last throttled rebuild; starting at 0, the first rebuild
		/// waits until game time reaches 5 s.
		/// </summary>
		float aircraftListUpdateTime;
		Button followAircraftButton,freeCamButton;
		TextBlock statsTextBlock;

		public ATCPage ()
		{
			entriesListBox=new MessageEntriesListBox();
			logTextBlock = new TextBlock ();
			logTextBlock.Margin = new Margin (0, 10, 0, 10);
			var networkButtonGrid = new Grid ();
			networkButtonGrid.AddColumnDefinition(new ColumnDefinition());
			// Left column takes the remaining width, and the right column is a fixed 136 units for
			// the connect button.
			networkButtonGrid.AddColumnDefinition(new ColumnDefinition(new LengthF(136)));

			networkStatisticsTextBlock = new TextBlock ();
			networkedButton = new Button ("status_offline");
			networkedButton.Margin = new Margin (2,3);
			networkButtonGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
			networkedButton.HorizontalAlignment = HorizontalAlignment.Center;
			networkedButton.VerticalAlignment = VerticalAlignment.Stretch;
			networkedButton.ButtonClicked += delegate {
				Connect();
			};
			networkButtonGrid.Children.Add(logTextBlock);
			networkButtonGrid.Children.Add(networkedButton);

			logListBox=new ListBox();

			logListBox.AddColumnDefinition(new ColumnDefinition());
			logListBox.AddColumnDefinition(new ColumnDefinition(new LengthF(136)));
			logListBox.ItemSpacing=0;
			logListBox.HorizontalAlignment = HorizontalAlignment.Stretch;
			logListBox.VerticalAlignment = VerticalAlignment.Stretch;
			// Rows are one line of the details font high, so each log entry fills exactly one text
			// line.
			logListBox.ItemHeight = Skin.Current.Fonts[ControlConstants.DetailsFontKey].LineHeight;
			logListBox.TextColor =  new Color(243,243,243);
			logListBox.Font = Skin.Current.Fonts[ControlConstants.DetailsFontKey];

			logListBox.Children.Add(entriesListBox, 0,0,0,0);
			logListBox.Children.Add(networkButtonGrid, 1,0, 0,0);

			logListBox.Margin = new Margin (0,5,0,1);
			MainStackPanel.Children.Insert (0,logListBox);
			controller.Visibility = ElementVisibility.Collapsed;
			// When the map panel is shown, the bottom margin grows to 532 minus the HUD gap so the
			// log sits above the map; otherwise it shrinks to 10.
			MapPageControl.OnMapPageControlVisibilityChanged += (MapPageControl,visibility)=>
			{
				logListBox.Margin=new Margin(0,5,0,visibility==ElementVisibility.Visible? 532-UIUtilities.HUDGap: 10);
				MainStackPanel.Margin=new Margin(0,0,0,UIUtilities.HUDGap);

			};

			AddColumnDefinition (new ColumnDefinition ());
			AddColumnDefinition(new ColumnDefinition(new LengthF(136)));
			// Drops the last child already present on the page before the aircraft column is added
			// in its place.
			Children.RemoveAt(Children.Count-1);
			var aircraftListStackPanel = new StackPanel ();
			var row1Grid = new Grid ();
			row1Grid.HorizontalAlignment = HorizontalAlignment.Stretch;
			row1Grid.AddColumnDefinition (new ColumnDefinition ());
			row1Grid.AddColumnDefinition (new ColumnDefinition ());
			followAircraftButton = new Button ();
			followAircraftButton.Content = "logo_tacview";
			followAircraftButton.MaxImageSize=UIUtilities.ImageButtonBackground.Size.ToVector2();
			row1Grid.Children.Add(followAircraftButton);
			freeCamButton = new Button ();
			freeCamButton.Content = "nav_flight";
			freeCamButton.MaxImageSize=UIUtilities.ImageButtonBackground.Size.ToVector2();
			row1Grid.Children.Add(freeCamButton);
			aircraftList = new ListBox ();
			aircraftList.VerticalAlignment = VerticalAlignment.Stretch;
			aircraftList.SelectedIndexChanged+=(o,e)=>{
				// The list index is mapped back to an aircraft by its position in
				// World.Aircraft.Values, which only matches while the list was built in that same
				// order; the bounds check ignores indexes left over from a shorter or cleared
				// list.
				if (aircraftList.SelectedIndex>=0&&aircraftList.SelectedIndex<ATCManager.Current.World.Aircraft.Values.Count)
				{
					// Map tracking is stopped first so only the camera follows the chosen
					// aircraft.
					MapPageControl.Current.MapView.StopTracking();
					MainGame.Current.Camera.Track(ATCManager.Current.World.Aircraft.Values.ElementAt(aircraftList.SelectedIndex).Position,false);
				}
			};
			aircraftListStackPanel.Children.Add (row1Grid);
			follow = new CheckBox ();
			follow.Margin = 2;
			follow.CheckedChanged+=(o,e)=>{
				AppState.Current.FollowPilot=follow.Checked;
				// After storing the setting, programmatically clicks the main-page tab so the view
				// switches there.
				TabPageControl.TabButtons[UIUtilities.MainPage].ButtonClick(this,EventArgs.Empty);
			};
			var checkboxPannel = new StackPanel{VerticalAlignment=VerticalAlignment.Stretch,StackOrientation=StackOrientation.Vertical};
			checkboxPannel.Children.Add (follow);
			row1Grid.Children.Add(checkboxPannel,0,1,2,1);
			aircraftListStackPanel.Children.Add (aircraftList);
			aircraftListStackPanel.Children.Add (networkStatisticsTextBlock);
			Children.Add (aircraftListStackPanel);
			ATCManager.Current.AircraftAdded+=ATCManager_AircraftAdded;
			ATCManager.Current.AircraftRemoved+=ATCManager_AircraftRemoved;
		}

		void Connect ()
		{
			// Does nothing while a world is already online or still connecting, so repeated
			// presses cannot start a second connection.
			if (ATCManager.Current.World!=null && (ATCManager.Current.World.ConnectionState==ConnectionState.Online||ATCManager.Current.World.ConnectionPending)) return;
			var inputBox = new ConnectInputAlert ();
			EventHandler<UIButtonEventArgs> clickedHandler = null;
			// The handler detaches itself on the first button press, so one alert triggers at most
			// one connection attempt.
			clickedHandler = (sender,e) => {
				inputBox.Clicked -= clickedHandler;
				// Button index 0 is the confirm button; any other index only closes the alert.
				if (e.ButtonIndex == 0)
				{
					MediaHelper.PlayMedia ("ui_click");
					try
					{
						if (ATCManager.Current.World!=null)
						{
							// Any previous world is disconnected before it is replaced.
							ATCManager.Current.World.Disconnect ();
						}
						// Reads the compressed settings file, decompresses it with the manager's
						// codec and deserializes a fresh World from it.
						ATCManager.Current.World=World.Deserialize (ATCManager.DefaultWorldXmlSettingsCodec.Decompress (System.IO.File.ReadAllBytes (UIUtilities.BuildPath(UIUtilities.SettingsPath,"DefaultWorldSettings.xml"))));
						Log ("Connecting to {0}:{1}", ATCManager.Current.World.Address, ATCManager.Current.World.Port);
						// The welcome text goes through World_MessageReceived, so it lands in the
						// log the same way as server messages; its Information type never triggers
						// the network-error disconnect.
						World_MessageReceived (null, new ATCMessageReceivedEventArgs (new LogMessage("Welcome to the network. Please stand by as we try to connect you....",LogMessageType.Information)));
						ATCManager.Current.World.MessageReceived+=World_MessageReceived;
						ATCManager.Current.World.MessageSent+=World_MessageSent;
						ATCManager.Current.World.DisconnectedEntitiesListReceived+=World_DisconnectedEntitiesListReceived;
						ATCManager.Current.World.EntityInfoUpdateListReceived+=World_EntityInfoUpdateListReceived;
						ATCManager.Current.World.TextMessageReceived+=World_TextMessageReceived;
						ATCManager.Current.World.WelcomePacketReceived+=World_WelcomePacketReceived;
						ATCManager.Current.World.ServerStatisticsReceived+=World_ServerStatisticsReceived;
						ATCManager.Current.World.ConnectionEstablished+=World_ConnectionEstablished;
						ATCManager.Current.World.ConnectionFailed+=World_ConnectionFailed;
						ATCManager.Current.World.Connect (true);
						ATCManager.Current.World.Disconnected+=World_Disconnected;
					}
					catch
					{
						// Any failure while reading, deserializing or connecting leaves the
						// manager with no world, so the early-return check in Connect lets the
						// user try again.
						ATCManager.Current.World = null;
					}

				}
			};
			// The alert title depends on the ATCGrid setting, for example "Join ATC Grid" or "Join
			// Custom Event".
			inputBox.Mode="Join " + (InfinitySettings.Current.ATCGrid ? "ATC Grid" : "Custom Event");

			inputBox.Clicked+=clickedHandler;
			Skin.Current.RecursiveStrokeAndOpacity (inputBox, TouchManager.Current.LastActiveControl);

			inputBox.Show ();
		}
		void World_ServerStatisticsReceived(object sender, ServerStatisticsReceivedEventArgs e)
		{
			// Runs on MainGame's schedule rather than inside the network event; it rewrites the
			// status text from the world's current fields.
			MainGame.Current.Schedule (new MainGame.ScheduleEntry ((() => {
				networkStatisticsTextBlock.Text = "Clients connected: " + ATCManager.Current.World.ClientsOnline + "\n" +
				"Flight series: " + ATCManager.Current.World.ActiveFlightSeries.Name + "\n" +
					"Active rules: " + ATCManager.Current.World.ActiveRules + "\n" +
					"Weather profile: " + ATCManager.Current.World.WeatherProfile.Name + " (" + (int)ATCManager.Current.World.WeatherProfile.MinTemp + "°C/" + (int)ATCManager.Current.World.WeatherProfile.MaxTemp + "°C)\n" +
					"Weather preset: " + ATCManager.Current.World.CurrentWeatherPreset.Name + "\n" +
					"Weather spokesperson: " + ATCManager.Current.World.WeatherSpokesperson + "\n";
				// Rebuilds the aircraft list with pilot names only and does not restore the
				// selection; the next entity-update rebuild replaces these with the detailed
				// labels.
				aircraftList.Children.Clear();
				foreach (var ac in ATCManager.Current.World.Aircraft.Values)
				{
					var label = new TextBlock();
					label.Text = ac.Pilot.PilotName;
					label.HorizontalAlignment = HorizontalAlignment.Stretch;
					label.VerticalAlignment = VerticalAlignment.Stretch;
					aircraftList.Children.Add(label);
				}
			})));
		}
		void World_EntityInfoUpdateListReceived(object sender, EntityInfoUpdateListEventArgs e)
		{
			MainGame.Current.Schedule (new MainGame.ScheduleEntry ((() => {
				// Throttle: if the last rebuild was at 12.0 s, an update at 15.5 s is skipped (3.5
				// < 5) and one at 17.0 s rebuilds.
				if ((MainGame.Current.GameTime.TotalGameTime.TotalSeconds - aircraftListUpdateTime) >= aircraftListUpdateTimeInterval)
				{
					// The selected index is saved before Clear and re-applied once the row at that
					// index is recreated, so the selection survives only if the list still has
					// that many rows.
					int oldSelectedIndex = aircraftList.SelectedIndex;
					aircraftList.Children.Clear();
					for (int x = 0; x < ATCManager.Current.World.Aircraft.Values.Count; x++)
					{
						var entry = ATCManager.Current.World.Aircraft.Values.ElementAt(x);
						var label = new TextBlock();
						label.Text = entry.Pilot.PilotName + " | " + entry.Pilot.Callsign + " | " + entry.Type.Name;
						// Labels stretch horizontally only while no touch is active; during a
						// touch they keep their default alignment.
						if (TouchManager.Current.ActiveTouches.Count == 0)
							label.HorizontalAlignment = HorizontalAlignment.Stretch;
						label.VerticalAlignment = VerticalAlignment.Stretch;
						aircraftList.Children.Add(label);
						if (oldSelectedIndex == x)
							aircraftList.SelectedIndex = oldSelectedIndex;
					}
					aircraftListUpdateTime = (float)MainGame.Current.GameTime.TotalGameTime.TotalSeconds;
				}
			})));
		}
		void ATCManager_AircraftAdded(object sender, EventArgs e)
		{
			// Same rebuild as the entity-update handler but without the 5-second throttle, so the
			// list changes as soon as the aircraft set changes.
			MainGame.Current.Schedule(new MainGame.ScheduleEntry(() => {
				int oldSelectedIndex = aircraftList.SelectedIndex;
				aircraftList.Children.Clear();
				for (int x = 0; x < ATCManager.Current.World.Aircraft.Values.Count; x++)
				{
					var entry = ATCManager.Current.World.Aircraft.Values.ElementAt(x);
					var label = new TextBlock();
					label.Text = entry.Pilot.PilotName + " | " + entry.Pilot.Callsign + " | " + entry.Type.Name;
					if (TouchManager.Current.ActiveTouches.Count == 0)
						label.HorizontalAlignment = HorizontalAlignment.Stretch;
					label.VerticalAlignment = VerticalAlignment.Stretch;
					aircraftList.Children.Add(label);
					if (oldSelectedIndex == x)
						aircraftList.SelectedIndex = oldSelectedIndex;
				}
			}));
		}

		void ATCManager_AircraftRemoved(object sender, EventArgs e)
		{
			// Removal needs the same full rebuild, so it reuses the add handler.
			ATCManager_AircraftAdded(sender, e);
		}

		void World_DisconnectedEntitiesListReceived(object sender, DisconnectedEntitiesListEventArgs e)
		{
			// Rebuilds immediately after the server reports disconnected entities, keeping the
			// selection when its index still exists.
			MainGame.Current.Schedule(new MainGame.ScheduleEntry(() => {
				int oldSelectedIndex = aircraftList.SelectedIndex;
				aircraftList.Children.Clear();
				for (int x = 0; x < ATCManager.Current.World.Aircraft.Values.Count; x++)
				{
					var entry = ATCManager.Current.World.Aircraft.Values.ElementAt(x);
					var label = new TextBlock();
					label.Text = entry.Pilot.PilotName + " | " + entry.Pilot.Callsign + " | " + entry.Type.Name;
					if (TouchManager.Current.ActiveTouches.Count == 0)
						label.HorizontalAlignment = HorizontalAlignment.Stretch;
					label.VerticalAlignment = VerticalAlignment.Stretch;
					aircraftList.Children.Add(label);
					if (oldSelectedIndex == x)
						aircraftList.SelectedIndex = oldSelectedIndex;
				}
			}));
		}

		void World_TextMessageReceived(object sender, TextMessageReceivedEventArgs e)
		{
			MainGame.Current.Schedule(() => {
				LogMessage msg=null;

				// Chooses the log text and log type by message kind; private messages, server
				// messages and server broadcasts also play the notification sound.
				switch (e.MessageType)
				{
				case TextMessageTypeFlags.Private:
					msg = new LogMessage(String.Format("Private message from \"{0}\": {1}", e.Entity.Name, e.Message));
					MediaHelper.PlayMedia("notification");
					break;
				case TextMessageTypeFlags.Message:
					msg = new LogMessage(String.Format("Message from \"{0}\": {1}", e.Entity.Name, e.Message));
					break;
				case TextMessageTypeFlags.ControllerToController:
					msg = new LogMessage(String.Format("Controller Broadcast from \"{0}\": {1}", e.Entity.Name, e.Message), LogMessageType.ATCBroadcast);
					break;
				case TextMessageTypeFlags.Server:
					msg = new LogMessage(String.Format("Server Message from \"{0}\": {1}", e.Entity.Name, e.Message), LogMessageType.ServerMessage);
					MediaHelper.PlayMedia("notification");
					break;
				case TextMessageTypeFlags.ServerBroadcast:
					msg = new LogMessage(String.Format("Server Broadcast from \"{0}\": {1}", e.Entity.Name, e.Message), LogMessageType.ServerBroadcast);
					MediaHelper.PlayMedia("notification");
					break;
				default:
					msg = new LogMessage(e.Entity.Name+": "+e.Message);

					break;
				}

				// Each text message also refreshes the server name and flight details on the
				// entries list box from the current world.
				entriesListBox.FlightGridServer = ATCManager.Current.World.CurrentFlightGridServer.Name;
				entriesListBox.FlightInfo = "Callsign: " + ATCManager.Current.World.FlightManifest.CallSign + "\n" + "Flight plan: " + ATCManager.Current.World.FlightPlan;

				LogMessage(msg);
			});
		}
		void World_WelcomePacketReceived(object sender,WelcomePacketReceivedEventArgs e)
		{
			MainGame.Current.Schedule(() => Log(e.WelcomeText));
		}


		/// <summary>
		/// Formats through a new LogMessage and queues the append, so it can be called from any
		/// handler.
		/// </summary>
		void Log(string format, params object[] parameters)
		{
			MainGame.Current.Schedule(() => LogMessage(new LogMessage(format,parameters)));
		}
		public void LogMessage(MessageBase msg)
		{
			// Removes from the front until there is room, so with 100 entries the oldest is
			// dropped before the new one is added and the count stays at 100.
			while (messageLog.Count >= messageLogCapacity)
				messageLog.RemoveAt(0);

			messageLog.Add(msg);

			// The sound's volume is reset to the current sound level before every play, so changes
			// to that level take effect on the next message.
			MediaHelper.CreateOrResetMedia("log_message").Volume = AudioManager.SoundLevel;
			MediaHelper.PlayMedia("log_message");
		}

		public override void NavigatedTo ()
		{
			// Syncs the checkbox with the stored follow-pilot setting each time the page is shown.
			follow.Checked = AppState.Current.FollowPilot;
			base.NavigatedTo ();
		}

		void World_Disconnected (object sender, DisconnectionEventArgs e)
		{
			networkedButton.Content = "status_offline";
			// Logs the world's disconnection message through the queued Log path.
			Log("{0}", ATCManager.Current.World.DisconnectionMessage);
		}
		void World_ConnectionFailed(object sender, EventArgs e)
		{
			networkedButton.Content = "status_offline";
		}
		void World_ConnectionEstablished(object sender, EventArgs e)
		{
            MediaHelper.PlayMedia("notification");
			networkedButton.Content = "status_online";
		}

		public override void Dispose()
		{
			// Unsubscribes every world handler this page attached in Connect, then stops the
			// world; with no world, only the manager-level cleanup runs.
			if (ATCManager.Current.World != null)
			{
				ATCManager.Current.World.Disconnect();
				ATCManager.Current.World.MessageReceived-=World_MessageReceived;
				ATCManager.Current.World.MessageSent-=World_MessageSent;
				ATCManager.Current.World.Disconnected-=World_Disconnected;
				ATCManager.Current.World.DisconnectedEntitiesListReceived-=World_DisconnectedEntitiesListReceived;
				ATCManager.Current.World.EntityInfoUpdateListReceived-=World_EntityInfoUpdateListReceived;
				ATCManager.Current.World.TextMessageReceived-=World_TextMessageReceived;
				ATCManager.Current.World.WelcomePacketReceived-=World_WelcomePacketReceived;
				ATCManager.Current.World.ConnectionEstablished-=World_ConnectionEstablished;
				ATCManager.Current.World.ConnectionFailed-=World_ConnectionFailed;
				ATCManager.Current.World.ServerStatisticsReceived -= World_ServerStatisticsReceived;
				ATCManager.Current.World.Stop();
			}
			// The manager is cleared and its world released whether or not a world existed.
			ATCManager.Current.Clear();
			ATCManager.Current.World = null;


			ATCManager.Current.AircraftAdded-=ATCManager_AircraftAdded;
			ATCManager.Current.AircraftRemoved-=ATCManager_AircraftRemoved;

			ATCManager.Current.HighlightAircraft = null;
			networkedButton.Content = "status_offline";
			base.Dispose();
		}

		void World_MessageSent(object sender, ATCMessageReceivedEventArgs e)
		{
			// Messages sent by this client are logged the same way as received ones.
			MainGame.Current.Schedule(() => LogMessage(e.Message));
		}

		void World_MessageReceived(object sender, ATCMessageReceivedEventArgs e)
		{
			MainGame.Current.Schedule(() => {
				LogMessage(e.Message);
				// A NetworkError message drops the connection after it has been logged.
				if (e.Message.Type == LogMessageType.NetworkError)
				{
					ATCManager.Current.World.Disconnect();
				}
			});
		}
	}
}
