/*
 * Packet that ends a flight, carrying the emitter's Guid, an ICAO string and a Coordinate location
 * as protobuf fields 1 to 3.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
	[DataContract]
	[ProtoContract]
	public class EndFlightMessage : PacketBase
	{
		[DataMember]
		[ProtoMember(1)]
		public Guid EmitterID { get; set; }

		[DataMember]
		[ProtoMember(2)]
		public string ICAO { get; set; }

		[DataMember]
		[ProtoMember(3)]
		public Coordinate Location { get; set; }
	}
}
