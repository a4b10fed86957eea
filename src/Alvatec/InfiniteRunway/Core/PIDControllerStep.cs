/*
 * Pairs a PID definition with the altitude from which it applies. PIDController takes the first
 * step whose Altitude is at or below the reference value.
 */
using ProtoBuf;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Core
{
	[DataContract]
	[ProtoContract]
	public class PIDControllerStep
	{
		[DataMember]
		[ProtoMember(1)]
		public float Altitude { get; set; }

		[DataMember]
		[ProtoMember(2)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public PIDControllerDefinition Definition { get; set; }
	}
}
