using System;
using System.Runtime.Serialization;
using RenleLix.Cloud.Multiplayer.Shared;

namespace Alvatec.InfiniteRunway.ATC
{
	/// <summary>
	/// Members start at Order 100 so they sort after the WorldEntity members.
	/// </summary>
	[DataContract]
	public class AirplaneEntity : WorldEntity
	{
		Guid aircraftID, liveryID, flightID;
		int grade;
		string virtualOrganization;

		[DataMember (Order = 100)]
		public Guid AircraftID { get { return aircraftID; } set { aircraftID = value; } }

		[DataMember (Order = 101)]
		public Guid LiveryID { get { return liveryID; } set { liveryID = value; } }

		[DataMember (Order = 102)]
		public Guid FlightID { get { return flightID; } set { flightID = value; } }

		[DataMember (Order = 103)]
		public int Grade { get { return grade; } set { grade = value; } }

		[DataMember (Order = 104)]
		public string VirtualOrganization { get { return virtualOrganization; } set { virtualOrganization = value; } }

		/// <summary>
		/// The pilot's messages for the facility it talks to, replies to its last received message
		/// first.
		/// </summary>
		public override MessageBase[] GetCurrentMessages (WorldEntity receiver)
		{
			return ATCMessageManager.Instance.GetAircraftMessages (receiver, this, receiver, LastReceivedMessage);
		}

		/// <summary>
		/// Sends the aircraft's report to the live session; it is the aircraft's last position.
		/// </summary>
		public void SendPositionReport (PacketBase report)
		{
			LastPosition = report as PositionReport;
			NetworkedATCWorld.Instance.SendPacketAsync (report);
		}
	}
}
