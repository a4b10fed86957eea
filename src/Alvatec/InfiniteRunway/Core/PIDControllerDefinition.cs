/*
 * Serializable PID gains and output limits, with a controller type. The protobuf tags number
 * MinOutput 7 and Type 6, so wire order differs from declaration order. PIDController replaces a
 * MaxI of 0 with MaxOutput when steps are loaded.
 */
using ProtoBuf;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Core
{
	[DataContract]
	[ProtoContract]
	public class PIDControllerDefinition
	{
		[DataMember]
		[ProtoMember(1)]
		public float Kp { get; set; }

		[DataMember]
		[ProtoMember(2)]
		public float Ki { get; set; }

		[DataMember]
		[ProtoMember(3)]
		public float MaxI { get; set; }

		[DataMember]
		[ProtoMember(4)]
		public float Kd { get; set; }

		[DataMember]
		[ProtoMember(5)]
		public float MaxOutput { get; set; }

		[DataMember]
		[ProtoMember(7)]
		public float MinOutput { get; set; }

		[DataMember]
		[ProtoMember(6)]
		public AutopilotControllerType Type { get; set; }
	}
}
