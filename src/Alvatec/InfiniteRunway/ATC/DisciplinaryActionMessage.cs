/*
 * Defines a packet carrying an identifier, an action kind and free-text description, serializable
 * by both DataContract and protobuf serializers.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
	[DataContract]
	[ProtoContract]
	public class DisciplinaryActionMessage : PacketBase
	{
		/// <summary>
		/// Protobuf tags 1 to 3 identify fields on the wire, so renumbering them breaks reading
		/// previously encoded messages.
		/// </summary>
		[DataMember]
		[ProtoMember(1)]
		public Guid ID { get; set; }

		[DataMember]
		[ProtoMember(2)]
		public DisciplinaryActionType Action { get; set; }

		[DataMember]
		[ProtoMember(3)]
		public string Description { get; set; }
	}

}
