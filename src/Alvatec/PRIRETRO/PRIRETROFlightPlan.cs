/*
 * Describes a flight plan. APIWaypoint holds one point's position, name, code and altitude.
 * APIFlightPlan, an APIResponse, carries the waypoint array together with navigation values toward
 * the next waypoint and toward the destination.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Alvatec.PRIRETRO
{
	[DataContract]
	public class APIWaypoint
	{
		private double latitude;
		private double longitude;
		private String name;
		private String code;
		/// <summary>
		/// Altitude is internal but marked DataMember, so the serializer includes it even though
		/// code outside the assembly cannot set it.
		/// </summary>
		private int altitude;

		[DataMember]
		public double Latitude {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public double Longitude {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public string Name {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public string Code {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		internal int Altitude {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}
	}

	[DataContract]
	public class APIFlightPlan : APIResponse
	{
		private APIWaypoint[] waypoints;
		/// <summary>
		/// Float members default to 0, so in the serialized output a value that was never set looks
		/// the same as a real 0.
		/// </summary>
		private float bearing;
		private float desiredTrack;
		private float distanceToDestination;
		private float distanceToNext;
		private float etaToDestination;
		private float etaToNext;
		private float eteToDestination;
		private float eteToNext;
		private float track;
		private string waypointName;
		private string icao;
		/// <summary>
		/// A float keeps about seven significant digits. For a latitude between 32 and 64 degrees
		/// the step between adjacent values is 2^-18 ≈ 0.0000038 degrees, roughly 0.4 m, which is
		/// coarser than the double coordinates in APIWaypoint.
		/// </summary>
		private float nextWaypointLatitude;
		private float nextWaypointLongitude;
		private float xTrackErrorDistance;
		private float xTrackErrorAngle;

		/// <summary>
		/// DataMember sets no Name here, so the keys are the property names, e.g. ETAToDestination.
		/// </summary>
		[DataMember]
		public APIWaypoint[] Waypoints {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public float Bearing {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public float DesiredTrack {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public float DistanceToDestination {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public float DistanceToNext {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public float ETAToDestination {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public float ETAToNext {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public float ETEToDestination {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public float ETEToNext {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public float Track {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public String WaypointName {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public String ICAO {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public float NextWaypointLatitude {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[DataMember]
		public float NextWaypointLongitude {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		/// <summary>
		/// Unlike the members above, XTrackErrorDistance and XTrackErrorAngle carry no DataMember,
		/// so neither is part of the serialized contract.
		/// </summary>
		public float XTrackErrorDistance {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		public float XTrackErrorAngle {
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}
	}
}
