/*
 * A snapshot of an aircraft's position, attitude, motion and control settings, which Situation
 * keeps for saving and loading through both a data contract and protobuf. Each setter writes its
 * private field only when the new value differs. Most properties have no getter, so through
 * properties only GroundSpeed, Throttle, FlapsIndex, IsBraking, GearState, Transformation,
 * VelocityVector and AngularVelocity can be read back.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway
{
	[DataContract]
	[ProtoContract]
	public class SavedAircraftState
	{
		private double latitude;

		private double longitude;

		private float heading;

		private float bankAngle;

		private float pitch;

		private float altitude;

		private float groundSpeed;

		private AutopilotState autopilotState;

		private float throttle;

		private int flapsIndex;

		private bool isBraking;

		private GearState gearState;

		private SpoilerCommandState spoilersState;

		private Dictionary<int, object> systemStates;

		private float spoilersAngle;

		private bool reverseState;

		/// <summary>
		/// Protobuf tag numbers identify each value in saved data, so changing or reusing one makes
		/// earlier saves load into the wrong member. Latitude and longitude use 100 and 101, and
		/// the other members use 2 to 14.
		/// </summary>
		[DataMember]
		[ProtoMember(100)]
		public double Latitude
		{
			set
			{
				if (this.latitude != value)
				{
					this.latitude = value;
				}
			}
		}

		[DataMember]
		[ProtoMember(101)]
		public double Longitude
		{
			set
			{
				if (this.longitude != value)
				{
					this.longitude = value;
				}
			}
		}

		[DataMember]
		[ProtoMember(2)]
		public float Heading
		{
			set
			{
				if (this.heading != value)
				{
					this.heading = value;
				}
			}
		}

		[DataMember]
		[ProtoMember(3)]
		public float BankAngle
		{
			set
			{
				if (this.bankAngle != value)
				{
					this.bankAngle = value;
				}
			}
		}

		[DataMember]
		[ProtoMember(4)]
		public float Pitch
		{
			set
			{
				if (this.pitch != value)
				{
					this.pitch = value;
				}
			}
		}

		[DataMember]
		[ProtoMember(5)]
		public float Altitude
		{
			set
			{
				if (this.altitude != value)
				{
					this.altitude = value;
				}
			}
		}

		[DataMember]
		[ProtoMember(6)]
		public float GroundSpeed
		{
			get
			{
				return this.groundSpeed;
			}
			set
			{
				if (this.groundSpeed != value)
				{
					this.groundSpeed = value;
				}
			}
		}

		[DataMember]
		[ProtoMember(7)]
		public MatrixD Transformation { get; set; }

		[DataMember]
		[ProtoMember(8)]
		public AutopilotState AutopilotState
		{
			set
			{
				if (this.autopilotState != value)
				{
					this.autopilotState = value;
				}
			}
		}

		[DataMember]
		[ProtoMember(9)]
		public float Throttle
		{
			get
			{
				return this.throttle;
			}
			set
			{
				if (this.throttle != value)
				{
					this.throttle = value;
				}
			}
		}

		[DataMember]
		[ProtoMember(10)]
		public int FlapsIndex
		{
			get
			{
				return this.flapsIndex;
			}
			set
			{
				if (this.flapsIndex != value)
				{
					this.flapsIndex = value;
				}
			}
		}

		[DataMember]
		[ProtoMember(11)]
		public bool IsBraking
		{
			get
			{
				return this.isBraking;
			}
			set
			{
				if (this.isBraking != value)
				{
					this.isBraking = value;
				}
			}
		}

		[DataMember]
		[ProtoMember(12)]
		public GearState GearState
		{
			get
			{
				return this.gearState;
			}
			set
			{
				if (this.gearState != value)
				{
					this.gearState = value;
				}
			}
		}

		[DataMember]
		[ProtoMember(13)]
		public SpoilerCommandState SpoilersState
		{
			set
			{
				if (this.spoilersState != value)
				{
					this.spoilersState = value;
				}
			}
		}

		/// <summary>
		/// The dictionary is held by reference, and the setter compares references. Assigning the
		/// same instance again does nothing, and changes the caller makes to it later show here.
		/// </summary>
		[DataMember]
		[ProtoMember(14)]
		public Dictionary<int, object> SystemStates
		{
			set
			{
				if (this.systemStates != value)
				{
					this.systemStates = value;
				}
			}
		}

		public SavedAircraftState()
		{
		}

		/// <summary>
		/// VelocityVector, AngularVelocity, SpoilersAngle and ReverseState have neither DataMember
		/// nor ProtoMember, so neither serializer stores them and a loaded state has them at their
		/// defaults.
		/// </summary>
		public Vector3 VelocityVector { get; set; }

		public Vector3 AngularVelocity { get; set; }

		public float SpoilersAngle
		{
			set
			{
				if (this.spoilersAngle != value)
				{
					this.spoilersAngle = value;
				}
			}
		}

		public bool ReverseState
		{
			set
			{
				if (this.reverseState != value)
				{
					this.reverseState = value;
				}
			}
		}
	}
}
