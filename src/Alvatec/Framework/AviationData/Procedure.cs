/*
 * Holds one flight procedure (airport code, identifier, procedure and approach type, transitions
 * and a shared common route) in a form that both DataContract and protobuf-net serialize, each
 * picking up only the attributed members. RunwayIdentifier, points, location, Direction and Index
 * stay in memory only. Transitions and common-route legs are added one element at a time, and
 * ToString builds a display label, filling RunwayIdentifier from the route for approaches as it
 * does so.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.Framework.AviationData {
	[DataContract]
	[ProtoContract]
	public class Procedure {
		public string RunwayIdentifier;

		/// <summary>
		/// The procedure's track (x longitude, y latitude) and the runway end it belongs to.
		/// </summary>
		public Microsoft.Xna.Framework.Vector2[] points;
		public Microsoft.Xna.Framework.Vector2 location;

		[IgnoreDataMember]
		[ProtoIgnore]
		public bool Loaded { get; set; }

		/// <summary>
		/// Protobuf tags begin at 2 and must stay fixed per member, because stored data is matched
		/// by tag number, not by name.
		/// </summary>
		[DataMember]
		[ProtoMember(2)]
		public string ICAO {
			get;
			set;
		}

		[DataMember]
		[ProtoMember(3)]
		public string Identifier {
			get;
			set;
		}

		[DataMember]
		[ProtoMember(4)]
		public ProcedureType ProcedureType {
			get;
			set;
		}

		[DataMember]
		[ProtoMember(5)]
		public ApproachType ApproachType {
			get;
			internal set;
		}

		public string Direction { get; set; } = string.Empty;

		ProcedureTransition[] transitions = new ProcedureTransition[0];

		[DataMember]
		[ProtoMember(6)]
		public ProcedureTransition[] Transitions {
			get {
				return transitions;
			}
			set {
				transitions = value;
			}
		}

		/// <summary>
		/// ToString indexes this table by the numeric value of ApproachType, so entry order must
		/// follow that enum: value 5 yields "ILS", and only values 0 to 21 have an entry.
		/// </summary>
		static string[] ApproachTypeNames = { 
			"Transition", // 0
			"Localizer Backcourse", // 1
			"VOR-DME", // 2
			"FMS", // 3
			"IGS", // 4
			"ILS", // 5
			"GLS", // 6
			"RNAV-RNP", // 7
			"Localizer", // 8
			"MLS", // 9
			"NBD", // 10
			"GPS", // 11
			"NDB-DME", // 12 
			"RNAV", // 13
			"VOR VOR-DME/VORTAC", // 14
			"TACAN", // 15
			"SFD", // 16
			"VOR", // 17
			"MLS Type A", // 18
			"LDA", // 19
			"MLS Type B and C", // 20
			"Missed" // 21
		};

		ProcedureLeg[] commonRoute = new ProcedureLeg[0];

		[DataMember]
		[ProtoMember(7)]
		public ProcedureLeg[] CommonRoute {
			get {
				return commonRoute;
			}
			set {
				commonRoute = value;
			}
		}

		[IgnoreDataMember]
		public int Index {
			get;
			set;
		}

		/// <summary>
		/// Adds the transition.
		/// </summary>
		/// <param name="transition">Transition.</param>
		public void AddTransition (ProcedureTransition transition)
		{
			// Grows the array by one and writes the new element at the end, so each call copies
			// the whole array and n additions copy O(n²) elements.
			Array.Resize (ref transitions, Transitions.Length + 1);
			transitions [transitions.Length - 1] = transition;
		}

		public void AddCommonRouteLeg(ProcedureLeg leg)
		{
			Array.Resize (ref commonRoute, commonRoute.Length + 1);
			commonRoute [commonRoute.Length - 1] = leg;
		}

		public ProcedureTransition GetTransition (string identifier)
		{
			if (transitions != null) {
				for (int i = 0; i < transitions.Length; i++) {
					// String.Compare with no options is case-sensitive; the first matching
					// transition is returned, and null when there is none.
					if (String.Compare (identifier, transitions [i].TransitionIdentifier) == 0) {
						return transitions [i];
					}
				}
			}

			return null;
		}

		public override string ToString ()
		{
			if (this.ProcedureType == ProcedureType.Approach && string.IsNullOrEmpty (RunwayIdentifier)) {
				// Every leg is scanned, so when several identifiers start with "RW" the last one
				// wins; "RW27L" stores "27L".
				for (int i = 0; i < commonRoute.Length; i++) {
					if (commonRoute [i].Identifier.StartsWith ("RW")) {
						RunwayIdentifier = commonRoute [i].Identifier.Substring (2);
					}
				}
			}
			if (this.ProcedureType == ProcedureType.Approach) {
				return string.Format ("{0} {1}", ApproachTypeNames[((int)ApproachType)], Identifier);
			} else {
				return string.Format ("{0}", Identifier);
			}
		}
	}
}
