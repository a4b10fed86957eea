/*
 * Base of every packet sent on the wire. Each ProtoInclude tag tells protobuf-net which subclass
 * to rebuild, and PacketBase's own member 1, TimeStamp, is written for every packet. ReplayOnly is
 * kept out of both serializers, so it lives only on the local object and is false on any packet
 * just deserialized. Ping and Pong carry the same three values but with different member numbers:
 * Ping uses 1, 2, 3 for HighPriority, Time and Index, while Pong uses 2 for HighPriority, 3 for
 * Index and 4 for Time. Because of this, copying between them has to go by property, not by field
 * number.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
	// Every subtype needs its own unique tag; the tag is written to the wire, so changing or
	// reusing one breaks decoding between builds that disagree on it.
	[DataContract]
	[ProtoContract]
	[ProtoInclude (100, typeof (WelcomePacket))]
	[ProtoInclude (110, typeof (TextMessage))]
	[ProtoInclude (111, typeof (SystemBroadcastMessage))]
	[ProtoInclude (120, typeof (DisconnectionPacket))]
	[ProtoInclude (200, typeof (EntityInfoUpdateList))]
	[ProtoInclude (300, typeof (PositionReport))]
	[ProtoInclude (400, typeof (MessageBase))]
	[ProtoInclude (500, typeof (ActiveATCList2))]
	[ProtoInclude (700, typeof (PositionReportList))]
	[ProtoInclude (710, typeof (RawPositionReportList))]
	[ProtoInclude (800, typeof (DisconnectedEntitiesList))]
	[ProtoInclude (850, typeof (ATCFrequencyTuning))]
	[ProtoInclude (875, typeof (ATCFrequencyTuningConfirmation))]
	[ProtoInclude (880, typeof (AircraftFrequencyTuning))]
	[ProtoInclude (900, typeof (AircraftFrequencySelection))]
	[ProtoInclude (1000, typeof (AircraftSquawkCodeUpdate))]
	[ProtoInclude (1200, typeof (AircraftStateUpdateList))]
	[ProtoInclude (1300, typeof (EntityInfoRequest))]
	[ProtoInclude (1400, typeof (Ping))]
	[ProtoInclude (1500, typeof (Pong))]
	[ProtoInclude (1600, typeof (FlightPlanUpdateList))]
	[ProtoInclude (1700, typeof (WeatherUpdateRequest))]
	[ProtoInclude (1800, typeof (WeatherUpdateResponse))]
	[ProtoInclude (1900, typeof (WeatherReport))]
	[ProtoInclude (2000, typeof (ServerStatisticsRequest))]
	[ProtoInclude (2010, typeof (ServerStatisticsResponse))]
	[ProtoInclude (2020, typeof (EndFlightMessage))]
	[ProtoInclude (2035, typeof (ViolationGhostingMessage))]
	[ProtoInclude (2040, typeof (UserReportingMessage))]
	[ProtoInclude (2050, typeof (DisciplinaryActionNotification))]
	[ProtoInclude (2051, typeof (FlightStripsUpdate))]
	[ProtoInclude (2052, typeof (FlightStripsInfoRequest))]
	[ProtoInclude (2053, typeof (UserRatingMessage))]
	[ProtoInclude (2054, typeof (CallSignUpdate))]
	[ProtoInclude (2055, typeof (LiveStatisticsRequest))]
	[ProtoInclude (2056, typeof (LiveStatisticsResponse))]
	[ProtoInclude (2057, typeof (ReplayWarningMessage))]
	[ProtoInclude (2058, typeof (ReplayEvent))]
	[ProtoInclude (2059, typeof (UsernameUpdate))]
	public class PacketBase
	{
		long timeStamp;
		bool replayOnly;

		[DataMember]
		[ProtoMember (1)]
		public long TimeStamp { get { return timeStamp; } set { timeStamp = value; } }

		// Marked IgnoreDataMember and given no ProtoMember, so it stays on the local object only.
		[IgnoreDataMember]
		public bool ReplayOnly { get { return replayOnly; } set { replayOnly = value; } }
	}

	[DataContract]
	[ProtoContract]
	public class Ping : PacketBase
	{
		/// <summary>
		/// A static counter shared by every Ping; it isn't serialized.
		/// </summary>
		static int instanceCount = 0;

		bool highPriority;
		long sentAt;
		int index;

		public static int InstanceCount { get { return instanceCount; } set { instanceCount = value; } }

		[DataMember]
		[ProtoMember (1)]
		public bool HighPriority { get { return highPriority; } set { highPriority = value; } }

		[DataMember]
		[ProtoMember (2)]
		public long Time { get { return sentAt; } set { sentAt = value; } }

		[DataMember]
		[ProtoMember (3)]
		public int Index { get { return index; } set { index = value; } }
	}

	[DataContract]
	[ProtoContract]
	public class Pong : PacketBase
	{
		/// <summary>
		/// Pong member numbers start at 2; they live in the subtype's own scope, so they don't
		/// clash with TimeStamp.
		/// </summary>
		bool highPriority;
		int index;
		long sentAt;

		[DataMember]
		[ProtoMember (2)]
		public bool HighPriority { get { return highPriority; } set { highPriority = value; } }

		[DataMember]
		[ProtoMember (3)]
		public int Index { get { return index; } set { index = value; } }

		[DataMember]
		[ProtoMember (4)]
		public long Time { get { return sentAt; } set { sentAt = value; } }
	}
}
