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
		[ProtoMember(1, IsRequired = true)]
		public bool EnableBankAngle { get; set; }

		[ProtoMember(2, IsRequired = true)]
		public bool EnableHeading { get; set; }

		[ProtoMember(3, IsRequired = true)]
		public bool EnableClimbRate { get; set; }

		[ProtoMember(4, IsRequired = true)]
		public bool EnableAltitude { get; set; }

		[ProtoMember(5, IsRequired = true)]
		public bool EnableSpeed { get; set; }

		[ProtoMember(6, IsRequired = true)]
		public float TargetHeading { get; set; }

		[ProtoMember(7, IsRequired = true)]
		public float TargetClimbRate { get; set; }

		/// <summary>
		/// Fields 8 to 11 are optional, so a message without them still reads, leaving them at
		/// their defaults.
		/// </summary>
		[ProtoMember(8, IsRequired = false)]
		public float TargetAltitude { get; set; }

		[ProtoMember(9, IsRequired = false)]
		public bool Enabled { get; set; }

		[ProtoMember(10, IsRequired = false)]
		public float TargetSpeed { get; set; }

		/// <summary>
		/// One saved integral and previous error per controller, so a restored autopilot can resume
		/// without a jump.
		/// </summary>
		[ProtoMember(11, IsRequired = false)]
		public PIDState[] PIDState { get; set; }

		[ProtoMember(12, IsRequired = true)]
		public bool EnableApproach { get; set; }

		[ProtoMember(13)]
		public bool EnableVNav { get; set; }

		[ProtoMember(14)]
		public bool EnableLNAV { get; set; }

		[ProtoMember(15)]
		public bool AutoVerticalSpeed { get; set; }

		[ProtoMember(16)]
		public SpeedHoldMode SpeedHoldMode { get; set; }

		[ProtoMember(17)]
		public int OriginalTargetWaypointAltitude { get; set; }

		[ProtoMember(18)]
		public float TargetVNavVS { get; set; }

		[ProtoMember(19)]
		public float StartVNavVS { get; set; }

		[ProtoMember(20)]
		public float EaseInTime { get; set; }

		[ProtoMember(21)]
		public Autopilot.VNAVMode VNavMode { get; set; }

		[ProtoMember(22)]
		public float TargetBankAngle { get; set; }
	}

	[DataContract]
	[ProtoContract]
	public class PIDState
	{
		[ProtoMember(1, IsRequired = true)]
		public float I { get; set; }

		[ProtoMember(2, IsRequired = true)]
		public float PreviousError { get; set; }
	}
}
