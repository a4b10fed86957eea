/*
 * Defines the saved autopilot settings and, nested inside them as field 11, one integral and
 * previous-error pair per controller, each marked for both protobuf and data contract
 * serialization. Protobuf matches members by field number, not by name, so renumbering or reusing
 * a number changes how previously written data is read.
 */
using ProtoBuf;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Core
{
	/// <summary>
	/// Autopilot settings saved and restored through both data contract and protobuf serialization.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class AutopilotState
	{
		/// <summary>
		/// Fields 1 to 7 set IsRequired, so protobuf-net writes them even when they hold false or
		/// 0.
		/// </summary>
		[ProtoMember(1, IsRequired = true)]
		[DataMember]
		public bool EnableBankAngle { get; set; }

		[ProtoMember(2, IsRequired = true)]
		[DataMember]
		public bool EnableHeading { get; set; }

		[ProtoMember(3, IsRequired = true)]
		[DataMember]
		public bool EnableClimbRate { get; set; }

		[ProtoMember(4, IsRequired = true)]
		[DataMember]
		public bool EnableAltitude { get; set; }

		[ProtoMember(5, IsRequired = true)]
		[DataMember]
		public bool EnableSpeed { get; set; }

		[ProtoMember(6, IsRequired = true)]
		[DataMember]
		public float TargetHeading { get; set; }

		[ProtoMember(7, IsRequired = true)]
		[DataMember]
		public float TargetClimbRate { get; set; }

		/// <summary>
		/// Fields 8 to 11 are optional, so a message without them still reads, leaving them at
		/// their defaults.
		/// </summary>
		[ProtoMember(8, IsRequired = false)]
		[DataMember]
		public float TargetAltitude { get; set; }

		[ProtoMember(9, IsRequired = false)]
		[DataMember]
		public bool Enabled { get; set; }

		[ProtoMember(10, IsRequired = false)]
		[DataMember]
		public float TargetSpeed { get; set; }

		/// <summary>
		/// One saved integral and previous error per controller, so a restored autopilot can resume
		/// without a jump.
		/// </summary>
		[ProtoMember(11, IsRequired = false)]
		[DataMember]
		public PIDState[] PIDState { get; set; }

		/// <summary>
		/// Field 12 is required again after the optional block; fields 13 to 22 keep the
		/// attribute's default of not required.
		/// </summary>
		[ProtoMember(12, IsRequired = true)]
		[DataMember]
		public bool EnableApproach { get; set; }

		[ProtoMember(13)]
		[DataMember]
		public bool EnableVNav { get; set; }

		[ProtoMember(14)]
		[DataMember]
		public bool EnableLNAV { get; set; }

		[ProtoMember(15)]
		[DataMember]
		public bool AutoVerticalSpeed { get; set; }

		[ProtoMember(16)]
		[DataMember]
		public SpeedHoldMode SpeedHoldMode { get; set; }

		[ProtoMember(17)]
		[DataMember]
		public int OriginalTargetWaypointAltitude { get; set; }

		[ProtoMember(18)]
		[DataMember]
		public float TargetVNavVS { get; set; }

		[ProtoMember(19)]
		[DataMember]
		public float StartVNavVS { get; set; }

		[ProtoMember(20)]
		[DataMember]
		public float EaseInTime { get; set; }

		[ProtoMember(21)]
		[DataMember]
		public Autopilot.VNAVMode VNavMode { get; set; }

		[ProtoMember(22)]
		[DataMember]
		public float TargetBankAngle { get; set; }
	}

	/// <summary>
	/// Field numbers are scoped to each message, so this type's 1 and 2 do not clash with
	/// AutopilotState's numbers.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class PIDState
	{
		/// <summary>
		/// Both fields are required, so a zero integral or error is still written.
		/// </summary>
		[ProtoMember(1, IsRequired = true)]
		[DataMember]
		public float I { get; set; }

		[ProtoMember(2, IsRequired = true)]
		[DataMember]
		public float PreviousError { get; set; }
	}
}
