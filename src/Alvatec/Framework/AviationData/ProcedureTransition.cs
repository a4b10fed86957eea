/*
 * A named transition of a procedure that holds its legs in the order they were added. Its display
 * label marks transitions that begin at an initial approach fix.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.Framework.AviationData {
	[DataContract]
	[ProtoContract]
	public class ProcedureTransition {
		ProcedureLeg[] legs = new ProcedureLeg[0];

		public ProcedureTransition ()
		{

		}

		[DataMember]
		[ProtoMember(2)]
		public string TransitionIdentifier {
			get;
			set;
		}

		[DataMember]
		[ProtoMember(3)]
		public ProcedureLeg[] Legs {
			get {
				return legs;
			}
			set {
				legs = value;
			}
		}

		public void AddLeg(ProcedureLeg leg)
		{
			Array.Resize (ref legs, legs.Length + 1);
			legs [legs.Length - 1] = leg;
		}

		public override string ToString ()
		{
			string approachStyle = string.Empty;
			// Only the first leg decides the "(iaf)" suffix. An empty identifier is filled from
			// that leg's identifier for good, so the first call to ToString changes the object.
			if (legs.Length > 0) {
				if (legs[0].ContainsDescription(AviationData.WaypointDescription.InitialApproachFix)
				|| legs[0].ContainsDescription(AviationData.WaypointDescription.InitialApproachFixwithFinalApproachCourseFix)
				|| legs[0].ContainsDescription(AviationData.WaypointDescription.InitialApproachFixWithHolding)) {
					approachStyle = "(iaf)";
				}

				if (string.IsNullOrEmpty(TransitionIdentifier)) {
					TransitionIdentifier = legs [0].Identifier;
				}
			}

			return string.Format ("{0} {1}", TransitionIdentifier, approachStyle);
		}
	}
}
