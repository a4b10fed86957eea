/*
 * A broadcast packet whose Text and free-form MessageType string are protobuf members 1 and 2;
 * MessageType is stored in the field type.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
	[DataContract]
	[ProtoContract]
	public class SystemBroadcastMessage : PacketBase
	{
		string text;
		string type;

		[DataMember]
		[ProtoMember (1)]
		public string Text { get { return text; } set { text = value; } }

		[DataMember]
		[ProtoMember (2)]
		public string MessageType { get { return type; } set { type = value; } }
	}
}
