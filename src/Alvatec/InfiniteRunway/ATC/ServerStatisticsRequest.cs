/*
 * An empty request; on the wire only its ProtoInclude tag 2000 and the inherited TimeStamp
 * identify it.
 */
namespace Alvatec.InfiniteRunway.ATC
{
	[ProtoBuf.ProtoContract]
	public class ServerStatisticsRequest : PacketBase
	{
	}
}
