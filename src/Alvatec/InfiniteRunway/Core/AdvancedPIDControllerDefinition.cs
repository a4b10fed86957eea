/*
 * Serializable set of altitude-keyed PID gain steps plus a controller type, for both data-contract
 * and protobuf serialization.
 */
using ProtoBuf;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Core
{
	[DataContract]
	[ProtoContract]
	public class AdvancedPIDControllerDefinition
	{
		[DataMember]
		[ProtoMember(1)]
		public PIDControllerStep[] Steps { get; set; }

		[DataMember]
		[ProtoMember(2)]
		public AutopilotControllerType Type { get; set; }
	}
}
