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
		public string Name { get { return aircraft.Name; } }
		public string AircraftType { get { return aircraftType; } }
		public string NextWPT { get { return nextWPT; } }
	    public int AssignedAltitude { get { return assignedAltitude; } set { assignedAltitude = value; } }
		public string AdditionalInfo { get { return additionalInfo; } }
	    
		internal void AddMessage(MessageBase messageBase) {
			messages.Add (messageBase);

			// Keeps only the five most recent messages and drops the oldest first.
			while (messages.Count > 5)
				messages.RemoveAt (0);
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

				// Only marks the strip disconnected when it already is, so pending messages never
				// reconnect it.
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
		/// Clears the disconnected flag and swaps in the new aircraft and entity together.
		/// </summary>
		internal void Reconnect(NetworkedAircraft aircraft, ATCEntity entity) {
			disconnected = false;
			this.aircraft = aircraft;
			this.entity = entity;
		}

		ATCFlightStrip atcFlightStrip;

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
                return hasReminderAlarm || reminder != null;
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

    }
}
