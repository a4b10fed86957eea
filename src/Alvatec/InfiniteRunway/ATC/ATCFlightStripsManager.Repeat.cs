/*
 * Keeps a process-wide map of flight strips keyed by entity id. Incoming updates add unknown
 * strips as they are and merge known ones in place, so references to an existing strip stay valid.
 * FlightStrips starts null and has to be assigned before updates arrive or strips are deleted.
 */
using System;
using System.Collections.Concurrent;

namespace Alvatec.InfiniteRunway.ATC
{
	public static class ATCFlightStripsManager
	{
		static NetworkedATCWorld world;
		public static NetworkedATCWorld World { get { return world; } set { world = value; } }

		static ConcurrentDictionary<Guid, ATCFlightStrip> flightStrips;
		public static ConcurrentDictionary<Guid, ATCFlightStrip> FlightStrips { get { return flightStrips; } set { flightStrips = value; } }

		static ATCFlightStripsManager ()
		{
		}

		static void world_FlightStripsUpdateReceived (object sender, FlightStripsUpdateReceivedEventArgs e)
		{
			foreach (ATCFlightStrip newStrip in e.Update.FlightStrips) {
				// The update delegate copies fields into the existing strip and returns it; these
				// setters don't raise Updated, and under contention the delegate may run more than
				// once.
				ATCFlightStrip oldStrip = flightStrips.AddOrUpdate (newStrip.EntityID, newStrip, (k, v) => {
					v.FlightID = newStrip.FlightID;
					v.LastFlightPlanReceived = newStrip.LastFlightPlanReceived;
					v.State = newStrip.State;
					v.FlightPlan = newStrip.FlightPlan;
					v.TunedFrequencies = newStrip.TunedFrequencies;
					v.LastMessagesList = newStrip.LastMessagesList;
					return v;
				});
			}
		}

		/// <summary>
		/// Sends through the world passed in, not the static World property.
		/// </summary>
		public static void RequestFlightStripUpdate (NetworkedATCWorld world, Guid entityID)
		{
			FlightStripsInfoRequest request = new FlightStripsInfoRequest (entityID);
			world.SendToServer (request);
		}

		public static void DeleteFlightStrip (Guid id)
		{
			ATCFlightStrip trash;
			// An id that isn't present is ignored; the removed strip is thrown away.
			flightStrips.TryRemove (id, out trash);
		}
	}
}
