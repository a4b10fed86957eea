/*
 * Holds one aircraft's flight-strip data: ids, an integer-keyed dictionary of state strings, the
 * flight plan, tuned frequencies and recent messages, serialized as protobuf members 1 to 6.
 * SetState and RemoveState are the only shown members that raise Updated, and each does so after
 * changing the dictionary. The convenience string properties return a value set on the property if
 * there is one, and otherwise read the State entry for the matching EntityState key. The
 * constructor calls Reset, so State starts as an empty dictionary rather than null.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
	[ProtoContract]
	public class ATCFlightStrip
	{
		Guid entityID, flightID;
		/// <summary>
		/// Keys are EntityState constants; assigning State replaces the whole dictionary without
		/// raising Updated.
		/// </summary>
		Dictionary<int, string> state;
		FlightPlanInfo fpi;
		FrequencyInfo[] frequencies;
		List<MessageBase> lastMessages;

		// convenience
		string airspeedReq, assignedAirspeed, assignedAltitude, patternHand,
		currentRunway, assignedHeading;

		public event EventHandler Updated;

		[ProtoMember(1)]
		public Guid EntityID { get { return entityID; } set { entityID = value; } }

		[ProtoMember(2)]
		public Guid FlightID { get { return flightID; } set { flightID = value; } }

		[ProtoMember(3)]
		public Dictionary<int, string> State { get { return state; } set { state = value; } }

		[ProtoMember(4)]
		public FlightPlanInfo FlightPlan { get { return fpi; } set { fpi = value; } }

		[ProtoMember(5)]
		public FrequencyInfo[] TunedFrequencies { get { return frequencies; } set { frequencies = value; } }

		[ProtoMember(6)]
		public MessageBase[] LastMessages {
			// Returns a fresh array copy each call, so changing the returned array does not change
			// the stored list; it is null when no list is set.
			get { return lastMessages == null ? null : lastMessages.ToArray (); }
			// Builds a new list from the incoming array, so later edits to that array don't reach
			// the strip; a null value makes the List constructor throw ArgumentNullException.
			set { lastMessages = new List<MessageBase> (value); }
		}

		/// <summary>
		/// Exposes the stored list itself with no copy, so callers share and can mutate it.
		/// </summary>
		public List<MessageBase> LastMessagesList { get { return lastMessages; } set { lastMessages = value; } }

		public ATCFlightStrip ()
		{
			Reset ();
		}

		public void Reset ()
		{
			state = new Dictionary<int, string> ();
		}

		internal void SetState (int key, string value)
		{
			state [key] = value;
			// The event fires on the caller's thread; with no subscribers the null-conditional
			// call does nothing.
			Updated?.Invoke (this, EventArgs.Empty);
		}

		/// <summary>
		/// The getter throws KeyNotFoundException when the key is absent from State, unless a
		/// value was set through the property.
		/// </summary>
		public string AirspeedRequirement {
			get { return airspeedReq ?? state [EntityState.AirspeedRequirement]; }
			set { airspeedReq = value; }
		}

		/// <summary>
		/// Like AirspeedRequirement, setting this back to null makes the getter read the State
		/// entry again.
		/// </summary>
		public string AssignedAirspeed {
			get { return assignedAirspeed ?? state [EntityState.AssignedAirspeed]; }
			set { assignedAirspeed = value; }
		}

		public string AssignedAltitude {
			get { return assignedAltitude ?? state [EntityState.AssignedAltitude]; }
			set { assignedAltitude = value; }
		}

		public string PatternHand {
			get { return patternHand ?? state [EntityState.PatternHand]; }
			set { patternHand = value; }
		}

		public string CurrentRunway {
			get { return currentRunway ?? state [EntityState.CurrentRunway]; }
			set { currentRunway = value; }
		}

		public string AssignedHeading {
			get { return assignedHeading ?? state [EntityState.AssignedHeading]; }
			set { assignedHeading = value; }
		}

		/// <summary>
		/// Carries no ProtoMember attribute, so protobuf-net does not serialize it; the manager
		/// copies it by hand when merging strips.
		/// </summary>
		public DateTime LastFlightPlanReceived { get; internal set; }

		internal void RemoveState (int key)
		{
			// Removing a key that isn't present changes nothing, but Updated is still raised.
			state.Remove (key);
			Updated?.Invoke (this, EventArgs.Empty);
		}
	}
}
