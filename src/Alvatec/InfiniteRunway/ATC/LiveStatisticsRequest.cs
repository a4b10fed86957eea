/*
 * Asks for live statistics and carries one serialized flag, HighPriority, as protobuf member 1;
 * the static InstanceCount is shared across all instances and isn't serialized.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
	[DataContract]
	[ProtoContract]
	public class LiveStatisticsRequest : PacketBase
	{
		static int instanceCount = 0;
		bool highPriority;

		public static int InstanceCount { get { return instanceCount; } set { instanceCount = value; } }

		[DataMember]
		[ProtoMember (1)]
		public bool HighPriority { get { return highPriority; } set { highPriority = value; } }
	}
}
