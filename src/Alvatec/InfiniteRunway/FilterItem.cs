/*
 * Filter options for one networked aircraft: its id, name, locate-only and show-info flags, and
 * the aircraft itself. Only AircraftID and LocateOnly can be read back; the other properties are
 * set-only.
 */
using System;
using Alvatec.InfiniteRunway.ATC;

namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// Holds per-aircraft filter settings.
	/// </summary>
	class FilterItem
	{
		private string name;
		private bool locateOnly;
		private bool showInfo;
		private NetworkedAircraft aircraft;
		private Guid aircraftId;

		public Guid AircraftID { get { return aircraftId; } internal set { aircraftId = value; } }
		public string Name { set { name = value; } }
		public bool LocateOnly { get { return locateOnly; } internal set { locateOnly = value; } }
		public bool ShowInfo { set { showInfo = value; } }
		public NetworkedAircraft Aircraft { set { aircraft = value; } }
	}
}
