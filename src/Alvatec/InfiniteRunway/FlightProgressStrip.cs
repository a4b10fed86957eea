/*
 * Keeps the display data of one aircraft's flight progress strip. Update recomputes the type
 * label, next waypoint, extra info, altitude, strip color and, for a suitable controller, the
 * flight state, raising FlightStateChanged on changes. The strip keeps at most five recent
 * messages. It tracks connection, clearance to land and a reminder. Attaching an ATCFlightStrip
 * forwards that strip's updates as FlightStateChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NetworkedAircraftFlightState = Alvatec.InfiniteRunway.ATC.NetworkedAircraftFlightState;

namespace Alvatec.InfiniteRunway
{
    public partial class FlightProgressStrip
    {
        private bool hasFlightStripControl = false;
		private bool isClearedToLand = false;
		public bool HasFlightStripControl { get { return hasFlightStripControl; } set { hasFlightStripControl = value; } }

		/// <summary>
		/// Filled through AddMessage, which expects this list to have been set through Messages
		/// first.
		/// </summary>
		List<MessageBase> messages = null;
		NetworkedAircraft aircraft;
		string aircraftType;
		string nextWPT = "";
		int assignedAltitude;
		string additionalInfo;

		public event EventHandler FlightStateChanged;
		NetworkedAircraftFlightState previousState;
		ATCEntity entity;

		int pendingMessagesCount;
		Color color = Color.White;
		public bool ReminderAlarm { set { hasReminderAlarm = value; } }
		public List<MessageBase> Messages { set { messages = value; } }
		public NetworkedAircraft Aircraft { set { aircraft= value; } }
		public string CallSign { get { return aircraft.Callsign; } }
		public string Name { get { return aircraft.Name; } }
		public string AircraftType { get { return aircraftType; } }
		public string NextWPT { get { return nextWPT; } }
	    public int AssignedAltitude { get { return assignedAltitude; } set { assignedAltitude = value; } }
		public string AdditionalInfo { get { return additionalInfo; } }
	    
		internal void AddMessage(MessageBase messageBase) {
			messages.Add (messageBase);

			// Only the five newest messages are kept; the oldest are dropped from the front.
			while (messages.Count > 5)
				messages.RemoveAt (0);
		}
		public void Update()
		{
		    var nextLeg = aircraft.NextLeg;
		    var lastLeg = aircraft.Route == null ? null : aircraft.Route.LastOrDefault();

            // When To equals the STAR, the airport comes from the last route leg; when it equals
            // the SID, it comes from the next leg. A four-character waypoint name is looked up as
            // an airport code, and any other name uses the nearest airport within 25 of the
            // waypoint's position. With no destination and no STAR, both sides are empty, so the
            // first branch is taken.
            var airport = (aircraft.To ?? "").ToLowerInvariant() == (!string.IsNullOrEmpty(aircraft.Star) ? aircraft.Star : "").ToLowerInvariant()
		        ? (lastLeg == null ? null : lastLeg.Waypoint.Name.Length == 4
		            ? Airports.Find(lastLeg.Waypoint.Name)
		            : Airports.NearestWithinRange(lastLeg.Waypoint.Latitude, lastLeg.Waypoint.Longitude, 25))
		        : (aircraft.To ?? "").ToLowerInvariant() == (!string.IsNullOrEmpty(aircraft.Sid) ? aircraft.Sid : "").ToLowerInvariant()
                    ? (nextLeg == null ? null : nextLeg.Waypoint.Name.Length == 4
                        ? Airports.Find(nextLeg.Waypoint.Name)
                        : Airports.NearestWithinRange(nextLeg.Waypoint.Latitude, nextLeg.Waypoint.Longitude, 25))
		            : null;

		    // The aircraft's own type wins, upper-cased. If it has none, the found airport's name
		    // is used when there is no entity or the entity's name contains "APP". Otherwise the
		    // label is "GA/MIL".
		    var aircraftType = aircraft.Type;
		    if (!string.IsNullOrEmpty(aircraftType))
		        this.aircraftType = aircraftType.ToUpperInvariant();
            else if (airport != null && (entity == null || entity.Name.Contains("APP")))
                this.aircraftType = airport.Name.ToUpperInvariant();
		    else
		        this.aircraftType = "GA/MIL";

			var to = aircraft.To;
			nextWPT = to == null || to == "" ? "NONE" : to;
			
			additionalInfo = "";
			// With To and the last waypoint both ABCD at 3000, this gives " - ABCD - 3000". When
			// they differ, only the last waypoint's name is shown.
			if (lastLeg != null)
				additionalInfo +=  nextWPT == lastLeg.Waypoint.Name ? " - " + nextWPT + " - " + lastLeg.Alt.ToString() : lastLeg.Waypoint.Name;
			assignedAltitude = aircraft.Altitude;

			// With exactly one pending message the strip pulses. Its alpha is 80 + (sin(ms * 0.01)
			// + 1) * 40, which ranges from 80 to 160, while the current RGB is kept. At 0 ms it is
			// 120.
			if (pendingMessagesCount == 1)
			{
				int size = 40;
				color = new Color(color.R, color.G, color.B, 80 + (int)((Math.Sin(DateTime.Now.Millisecond * 0.01f) + 1) * size));
			}
			else if (hasFlightStripControl)
				color = new Color(203, 205, 133);
			else
				color = new Color(173, 67, 68);
				
			// Update flight states for ATC Entity, but not when it's the ground frequency!
		    if ((entity == null || entity.Type != ATCEntityType.Ground || entity.Name.Contains("APR")) &&
		        entity != null) {
				bool isHolding = CheckIsHolding (aircraft);
				bool isArriving = CheckIsArriving (aircraft, entity);

				var state = previousState;

				// The checks run in order: hold, then arrival, then level flight. An arrival
				// counts as in descent only at 5000 or more AGL, 190 or more airspeed and -400 or
				// less vertical speed. Level flight (|VSpeed| <= 0.25) with no ground speed counts
				// as lined up, and with ground speed as startup. Below that is descending, and
				// above is climbing.
				if (isHolding)
				    state = NetworkedAircraftFlightState.HoldingPattern;
			    else if (isArriving)
			        state = (aircraft.CalculatedAltitudeAGL >= 5000) &&
			                (aircraft.CalculatedAirSpeed >= 190) && aircraft.CalculatedVSpeed <= -400
			        ? NetworkedAircraftFlightState.InDescentInbound
			        : NetworkedAircraftFlightState.OnDownwindInbound;
			    else if (aircraft.VSpeed >= -0.25f && aircraft.VSpeed <= 0.25f && aircraft.GroundSpeed <= 0)
					state = NetworkedAircraftFlightState.LinedUpAndReady;
				else if (aircraft.VSpeed >= -0.25f && aircraft.VSpeed <= 0.25f)
					state = NetworkedAircraftFlightState.InStartup;
                else if (aircraft.VSpeed < 0.25f)
                    state = NetworkedAircraftFlightState.InDescentOutbound;
				else
					state = NetworkedAircraftFlightState.InClimb;

				// previousState changes only when the event has subscribers, so without them the
				// same change is seen again on every Update.
				if (FlightStateChanged != null && state != previousState) {
					FlightStateChanged (this, new EventArgs ());
					previousState = state;
				}

				// A strip cleared to land always shows LinedUpAndReady, whatever state was
				// computed.
				if (atcFlightStrip != null)
					atcFlightStrip.FlightState = isClearedToLand ? NetworkedAircraftFlightState.LinedUpAndReady : state;
			}
		}

        public string XP
        {
            get { return ""; }
        }

		public ATCEntity Entity
		{
			set { entity = value; 
			}
		}

		public int PendingMessagesCount 
		{
			get { return pendingMessagesCount; }
			set 
			{ 
				pendingMessagesCount = value; 

				if (value != 0 && disconnected)
					MarkAsDisconnected ();
			}
		}

		public Color Color 
		{
			set { color = value; }
		}

		Stopwatch disconnectionTimer;

		public Stopwatch DisconnectionTimer
		{
			set { disconnectionTimer = value; }
		}

		bool disconnected;

		internal void MarkAsDisconnected() {
			disconnected = true;
		}

		public bool IsConnected
		{
			set { disconnected = !value; }
		}

		/// <summary>
		/// Clears the disconnected mark and swaps in the given aircraft and controller.
		/// </summary>
		internal void Reconnect(NetworkedAircraft aircraft, ATCEntity entity) {
			disconnected = false;
			this.aircraft = aircraft;
			this.entity = entity;
		}

        public bool IsClearedToLand
        {
            get { return isClearedToLand; }
            set
            {
	            isClearedToLand = value;
				// Setting true, with subscribers present, raises the event and sets the remembered
				// state to LinedUpAndReady. Setting false changes only the flag.
				if (value && FlightStateChanged!= null) {
					FlightStateChanged (this, new EventArgs ());
					previousState = NetworkedAircraftFlightState.LinedUpAndReady;
				}
            }
        }

		ATCFlightStrip atcFlightStrip;

	    public ATCFlightStrip ATCFlightStrip
	    {
	        get { return atcFlightStrip; }
	        set
	        {
				// Unhooking the old strip first stops its updates from raising this strip's event.
				if (atcFlightStrip != null)
					atcFlightStrip.Updated -= atcFlightStrip_Updated;

		        atcFlightStrip = value;

				if (value != null)
					atcFlightStrip.Updated += atcFlightStrip_Updated;

				if (atcFlightStrip != null) {
					// A newly attached strip raises the event and supplies the remembered state,
					// but only when there are subscribers.
					if (FlightStateChanged != null) {
						FlightStateChanged (this, new EventArgs ());
						previousState = atcFlightStrip.FlightState;
					}
				}
	        }
	    }

	    void atcFlightStrip_Updated(object sender, EventArgs e) 
		{
			if (FlightStateChanged != null)
				FlightStateChanged(this, new EventArgs());
		}

		/// <summary>
		/// Holding: the aircraft's strip carries a hold. Arriving: its flight plan ends at the
		/// controller's airport.
		/// </summary>
		bool CheckIsHolding(NetworkedAircraft aircraft)
		{
			return atcFlightStrip != null && atcFlightStrip.State != null && atcFlightStrip.State.ContainsKey(EntityState.Hold);
		}

		bool CheckIsArriving(NetworkedAircraft aircraft, ATCEntity entity)
		{
			return aircraft.FlightPlan != null && entity.AirportDefinition != null &&
				string.Equals(aircraft.FlightPlan.DestinationAirportCode, entity.AirportDefinition.ICAO, StringComparison.OrdinalIgnoreCase);
		}

	    void UpdateStateFromATCFlightStrip()
	    {
            
        }

	    private bool hasReminderAlarm;
		public bool HasReminderAlarm { set { hasReminderAlarm = value; } }
        public bool IsReminderSet
        {
            get 
            {
                // A reminder counts as set through the alarm flag alone, even with no reminder
                // message.
                return hasReminderAlarm || reminder != null;
            }
        }

        public bool IsReminderTriggered
        {
            get
            {
                // Triggered needs a reminder message whose remaining time has gone below zero.
                return IsReminderSet && reminder != null && reminder.TimeRemaining.TotalSeconds < 0;
            }
        }

        public bool IsReminderPending
        {
            get
            {
                // Pending covers 0 to under 60 seconds left. For example, 45 s left is pending and
                // not triggered, and -1 s is triggered and not pending.
                return IsReminderSet && reminder != null && reminder.TimeRemaining.TotalSeconds < floorPendingTime && reminder.TimeRemaining.TotalSeconds >= 0;
            }
        }

		float lastReminderUpdate;
		/// <summary>
		/// A reminder is pending in its last minute.
		/// </summary>
		const float floorPendingTime = 60;
        ReminderMessage reminder;

		public ReminderMessage Reminder
		{
            set
            {
                reminder = value;
            }
		}

		public void UpdateReminder(float dt)
		{
            if (IsReminderSet)
            {
                // Only while a reminder is set: dt is recorded, and the acknowledge popup
                // refreshes its reminder when it is showing this strip.
                lastReminderUpdate = dt;
                var popup = AcknowledgePopup.Popup;
                if (popup != null && popup.Strip == this)
                    popup.UpdateReminder();
            }
            
        }
    }
}
