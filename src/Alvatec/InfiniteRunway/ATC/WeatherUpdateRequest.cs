/*
 * Packet that asks for weather at a list of ICAO strings, sent as protobuf field 1.
 */
using System;
using ProtoBuf;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.ATC
{
	[DataContract]
	[ProtoContract]
	public class WeatherUpdateRequest : PacketBase
	{
		[DataMember]
		[ProtoMember(1)]
		public String[] ICAO { get; set; }
	}
}
