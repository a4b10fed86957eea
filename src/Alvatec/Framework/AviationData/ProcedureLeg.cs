/*
 * One leg of a procedure route: a fix identifier with altitude limits, course, distance, position
 * and a growing list of waypoint descriptions. Only Identifier, the two altitudes, the
 * descriptions and Id carry serialization attributes; MagCourse, Distance, the coordinates and
 * Type stay in memory only.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using System.Linq;
using ProtoBuf;

namespace Alvatec.Framework.AviationData {
	[DataContract]
	[ProtoContract]
	public class ProcedureLeg {
		public ProcedureLeg ()
		{

		}

		[DataMember]
		[ProtoMember(2)]
		public string Identifier {
			get;
			set;
		}

		[DataMember]
		[ProtoMember(3)]
		public int MinAltitude {
			get;
			set;
		}

		[DataMember]
		[ProtoMember(4)]
		public int MaxAltitude {
			get;
			set;
		}

		public float MagCourse {
			get;
			set;
		}

		public float Distance {
			get;
			set;
		}

		public double Latitude;
		public double Longitude;

		WaypointDescription[] waypointDescriptions = new WaypointDescription[0];

		[DataMember]
		[ProtoMember(6)]
		public WaypointDescription[] WaypointDescriptions {
			get {
				return waypointDescriptions;
			}
			set {
				waypointDescriptions = value;
			}
		}

		/// <summary>
		/// This is the type that we will store the leg as
		/// </summary>
		public Type Type;

		[DataMember]
		[ProtoMember(7)]
		public uint Id { get; set; }

		public void AddDescription(WaypointDescription description)
		{
			// Appends by resizing, like the route builders in the other classes; the same
			// description can be added twice, since nothing checks with ContainsDescription first.
			Array.Resize (ref waypointDescriptions, waypointDescriptions.Length + 1);
			waypointDescriptions [waypointDescriptions.Length - 1] = description;
		}

		internal bool ContainsDescription(WaypointDescription description)
		{
			// Linear scan that returns false at once for an empty array.
			for (int i = 0; i < waypointDescriptions.Length; i++) {
				if (waypointDescriptions [i] == description) {
					return true;
				}
			}

			return false;
		}

		public override string ToString ()
		{
			var descriptions = new StringBuilder ();

			// Joins the descriptions with commas and leaves no trailing comma, so two entries give
			// "A,B" and none gives an empty tail.
			for (int i = 0; i < waypointDescriptions.Length; i++) {
				descriptions.Append (waypointDescriptions [i]);
				if (i != waypointDescriptions.Length - 1) {
					descriptions.Append (",");
				}
			}

			return string.Format ("Identifier: {1} - MinAlt: {2} - MaxAlt: {3} - Course: {4} - Distance: {5} - {6}",
				null,
				Identifier,
				MinAltitude,
				MaxAltitude,
				MagCourse,
				Distance,
				descriptions);
		}
	}
}
