/*
 * Answers a statistics request with per-entity stats as protobuf member 1 and server-wide stats as
 * member 2, both also marked DataMember.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.ATC
{
	[ProtoBuf.ProtoContract]
	public class ServerStatisticsResponse : PacketBase
	{
		EntityStats[] entityStats;
		ServerStats serverStats;

		[DataMember]
		[ProtoBuf.ProtoMember (1)]
		public EntityStats[] EntityStats { get { return entityStats; } set { entityStats = value; } }

		[DataMember]
		[ProtoBuf.ProtoMember (2)]
		public ServerStats ServerStats { get { return serverStats; } set { serverStats = value; } }
	}
}
