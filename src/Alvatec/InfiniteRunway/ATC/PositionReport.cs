using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
	/// <summary>
	/// Only members carrying DataMember or ProtoMember travel on the wire; Latitude, Longitude,
	/// Altitude, Yaw, Track, VerticalSpeed and Location stay local unless a base or surrogate sends
	/// them.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class PositionReport : PacketBase
	{
		/// <summary>
		///     The unique ID of the emitter (aircraft/vehicle/etc)
		/// </summary>
		/// <value>Guid</value>
		[DataMember]
		[ProtoMember(1)]
		public Guid EmitterID { get; set; }

		/// <summary>
		/// The place given by Latitude, Longitude and Altitude.
		/// </summary>
		private Coordinate location;

		public Coordinate Location
		{
			get { return location = new Coordinate(longitude, latitude, altitude); }
		}

		/// <summary>
		///     Distance from the equator, in degrees
		/// </summary>
		/// <value>Double</value>
		private double latitude;

		public double Latitude
		{
			get { return latitude; }
			// LatitudeRad is recomputed only here; assigning the public field directly leaves it
			// out of step with Latitude.
			set
			{
				latitude = value;
				// 0.01745329252 is pi / 180, so 45 degrees gives about 0.7854 radians.
				LatitudeRad = latitude * 0.01745329252d;
			}
		}

		/// <summary>
		///     Distance from the prime meridian, in degrees
		/// </summary>
		/// <value>Double</value>
		private double longitude;

		public double Longitude
		{
			get { return longitude; }
			set
			{
				longitude = value;
				// Same degree-to-radian factor as Latitude, so -90 degrees gives about -1.5708
				// radians.
				LongitudeRad = longitude * 0.01745329252d;
			}
		}

		/// <summary>
		/// Public fields written by the setters; they carry no serializer attributes, so a receiver
		/// only has them if it sets Longitude and Latitude itself.
		/// </summary>
		public double LongitudeRad;

		public double LatitudeRad;

		/// <summary>
		///     Height above mean sea level, in feet
		/// </summary>
		/// <value>Double</value>
		private double altitude;

		public double Altitude
		{
			get { return altitude; }
			set { altitude = value; }
		}

		/// <summary>
		///     Heading, in degrees true
		/// </summary>
		/// <value>Float</value>
		private float yaw;

		public float Yaw
		{
			get { return yaw; }
			set { yaw = value; }
		}

		/// <summary>
		///     Ground track, in degrees true
		/// </summary>
		/// <value>Float</value>
		private float track;

		public float Track
		{
			get { return track; }
			set { track = value; }
		}

		/// <summary>
		///     Vertical speed, in feet per minute
		/// </summary>
		/// <value>Float</value>
		private float verticalSpeed;

		public float VerticalSpeed
		{
			get { return verticalSpeed; }
			set { verticalSpeed = value; }
		}

		/// <summary>
		///     Velocity on the X axis, in meters per second
		/// </summary>
		private float xVelocity;

		[DataMember]
		[ProtoMember(9)]
		public float XVelocity
		{
			get { return xVelocity; }
			set { xVelocity = value; }
		}

		/// <summary>
		///     Velocity on the Y axis, in meters per second
		/// </summary>
		private float yVelocity;

		[DataMember]
		[ProtoMember(10)]
		public float YVelocity
		{
			get { return yVelocity; }
			set { yVelocity = value; }
		}

		/// <summary>
		///     Velocity on the Z axis, in meters per second
		/// </summary>
		private float zVelocity;

		[DataMember]
		[ProtoMember(11)]
		public float ZVelocity
		{
			get { return zVelocity; }
			set { zVelocity = value; }
		}

		/// <summary>
		///     Acceleration on the X axis, in meters per second per second
		/// </summary>
		private float xAcceleration;

		[DataMember]
		[ProtoMember(12)]
		public float XAcceleration
		{
			get { return xAcceleration; }
			set { xAcceleration = value; }
		}

		/// <summary>
		///     Acceleration on the Y axis, in meters per second per second
		/// </summary>
		private float yAcceleration;

		[DataMember]
		[ProtoMember(13)]
		public float YAcceleration
		{
			get { return yAcceleration; }
			set { yAcceleration = value; }
		}

		/// <summary>
		///     Acceleration on the Z axis, in meters per second per second
		/// </summary>
		private float zAcceleration;

		[DataMember]
		[ProtoMember(14)]
		public float ZAcceleration
		{
			get { return zAcceleration; }
			set { zAcceleration = value; }
		}

		/// <summary>
		///     An array of states that are meant to be used to populate the control rig for this aircraft.  Currently
		///     AircraftPosition.FlightCommandStates[0] = Elevator Trim, and AircraftPosition.FlightCommandStates[1] = Elevators.
		///     The resulting control deflection should be a percentage, from -100.0f to 100.0f
		/// </summary>
		/// <value>Float[]</value>
		private float[] flightCommandStates;

		/// <summary>
		/// Index 0 is elevator trim and index 1 is elevators, each in -100 to 100; receivers should
		/// check the length, since the array may be null or shorter.
		/// </summary>
		[DataMember]
		[ProtoMember(15)]
		public float[] FlightCommandStates
		{
			get { return flightCommandStates; }
			set { flightCommandStates = value; }
		}

		/// <summary>
		///     Whether, according to the simulator, this aircraft should be on the ground.  Useful if you're making your own aircraft
		///     engine
		/// </summary>
		/// <value>Boolean</value>
		private bool isOnGround;

		[DataMember]
		[ProtoMember(16)]
		public bool IsOnGround
		{
			get { return isOnGround; }
			set { isOnGround = value; }
		}

		/// <summary>
		///     Quaternion orientation, globally referenced
		/// </summary>
		/// <value>Float</value>
		private float orientationX;

		/// <summary>
		/// The four orientation members form one quaternion, so X, Y, Z and W must be set together
		/// for the same frame.
		/// </summary>
		[DataMember]
		[ProtoMember(17)]
		public float OrientationX
		{
			get { return orientationX; }
			set { orientationX = value; }
		}

		private float orientationY;

		[DataMember]
		[ProtoMember(18)]
		public float OrientationY
		{
			get { return orientationY; }
			set { orientationY = value; }
		}

		private float orientationZ;

		[DataMember]
		[ProtoMember(19)]
		public float OrientationZ
		{
			get { return orientationZ; }
			set { orientationZ = value; }
		}

		private float orientationW;

		[DataMember]
		[ProtoMember(20)]
		public float OrientationW
		{
			get { return orientationW; }
			set { orientationW = value; }
		}

		/// <summary>
		///     Angular velocity in radians / second
		/// </summary>
		private float angularVelocityX;

		[DataMember]
		[ProtoMember(21)]
		public float AngularVelocityX
		{
			get { return angularVelocityX; }
			set { angularVelocityX = value; }
		}

		private float angularVelocityY;

		[DataMember]
		[ProtoMember(22)]
		public float AngularVelocityY
		{
			get { return angularVelocityY; }
			set { angularVelocityY = value; }
		}

		private float angularVelocityZ;

		[DataMember]
		[ProtoMember(23)]
		public float AngularVelocityZ
		{
			get { return angularVelocityZ; }
			set { angularVelocityZ = value; }
		}

		/// <summary>
		///     World space positions, in meters
		/// </summary>
		private double xPosition;

		/// <summary>
		/// Doubles keep world positions in meters precise far from the origin, where float would
		/// lose centimeters.
		/// </summary>
		[DataMember]
		[ProtoMember(24)]
		public double XPosition
		{
			get { return xPosition; }
			set { xPosition = value; }
		}

		private double yPosition;

		[DataMember]
		[ProtoMember(25)]
		public double YPosition
		{
			get { return yPosition; }
			set { yPosition = value; }
		}

		private double zPosition;

		[DataMember]
		[ProtoMember(26)]
		public double ZPosition
		{
			get { return zPosition; }
			set { zPosition = value; }
		}

		/// <summary>
		///     An array of wheel spin velocities, in degrees per second
		/// </summary>
		/// <value>Float[]</value>
		private float[] wheelsSpinVelocity;

		/// <summary>
		/// From here down members carry only ProtoMember, so DataContract serialization drops
		/// wheel, steering, suspension and airspeed data.
		/// </summary>
		[ProtoMember(27)]
		public float[] WheelsSpinVelocity
		{
			get { return wheelsSpinVelocity; }
			set { wheelsSpinVelocity = value; }
		}

		/// <summary>
		///     A number from 0 to 1, defining the angle of the steerable wheel
		/// </summary>
		/// <value>Float</value>
		private float steering;

		[ProtoMember(28)]
		public float Steering
		{
			get { return steering; }
			set { steering = value; }
		}

		/// <summary>
		///     An array of percentages (0 - 1.0) indicating an aircraft landing gear compression (0 = fully extended, 1 = fully
		///     compressed)
		/// </summary>
		private float[] suspensionsCompression;

		[ProtoMember(29)]
		public float[] SuspensionsCompression
		{
			get { return suspensionsCompression; }
			set { suspensionsCompression = value; }
		}

		private ushort indicatedAirspeed;

		/// <summary>
		/// Tag 30 is unused; reusing it for a new member could clash with peers that read it
		/// differently.
		/// </summary>
		[ProtoMember(31)]
		public ushort IndicatedAirspeed
		{
			get { return indicatedAirspeed; }
			set { indicatedAirspeed = value; }
		}

		private ushort machNumber;

		/// <summary>
		/// A ushort holds no fraction, so any Mach scaling has to be agreed by sender and receiver.
		/// </summary>
		[ProtoMember(32)]
		public ushort MachNumber
		{
			get { return machNumber; }
			set { machNumber = value; }
		}
	}
}
