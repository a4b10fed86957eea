/*
 * Packet that returns an array of WeatherReport objects as protobuf field 1.
 */
using ProtoBuf;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.ATC
{
	[DataContract]
	[ProtoContract]
	public class WeatherUpdateResponse : PacketBase
	{
		[DataMember]
		[ProtoMember(1)]
		public WeatherReport[] Reports { get; set; }
	}
}
