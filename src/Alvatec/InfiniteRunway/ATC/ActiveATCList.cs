/*
 * Packet holding an array of ATCFrequencyInfo entries, serialized as protobuf field 1 and as a
 * data contract.
 */
using ProtoBuf;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.ATC
{
	[DataContract]
	[ProtoContract]
	public partial class ActiveATCList2 : PacketBase
	{
		[DataMember]
		[ProtoMember(1)]
		public ATCFrequencyInfo[] Frequencies { get; set; }
	}
}
