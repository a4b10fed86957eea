/*
 * Lets the controller clear the aircraft to descend via the last STAR in its flight plan, and is
 * offered only when such a STAR exists. The receiver's strip is fetched by ID on every call, so
 * the label, strip states and spoken text all follow the current flight plan.
 */
using System;
using System.Linq;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
	[ProtoContract]
	[MessageMetadata(targets: new[]{ ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center})]
	public  class ApproachStarDescentRequest: ATCMessage 
	{
        [ProtoMember(1)]
        public string ProcedureName { get; set; }
        [ProtoMember(2)]
        public Models.DataTransfer.ATCProcedureType ProcedureType { get; set; }
        public ApproachStarDescentRequest(): base()
		{
			// Stays empty until CanShow finds a STAR and writes its name into the label.
			Label = string.Empty;
		}

        public override bool CanShow(ATCFlightStrip strip, MessageBase lastReceivedMessage)
        {
            bool result = true;

            var plannedSTAR = GetStar();
            if (plannedSTAR == null)
            {
                result = false;
            }
            else
            {
                Label = $"Request Descent via {plannedSTAR.Name} STAR";
            }
            return result;
        }

        // Takes the last STAR item in the receiver's flight plan. A missing strip, plan or item
        // list returns null, the same as a plan with no STAR.
        private Models.DataTransfer.FlightPlanItem GetStar()
        {
            var strip = ATCFlightStripsManager.GetFlightStrip(Receiver.ID);
            if (strip != null && strip.FlightPlan != null && strip.FlightPlan.FlightPlanItems != null)
            {
                var star = strip.FlightPlan.FlightPlanItems.Where(x => x.Type == Models.DataTransfer.ATCProcedureType.STAR).LastOrDefault();
                if (star != null)
                    return star;
            }
            return null;

        }

        internal override void UpdateFlightStrip(ATCFlightStrip flightStrip)
        {
            var star = GetStar();
            if (star != null)
            {
                // Copies the STAR into the serialized fields as well as the strip states, so both
                // carry the same procedure name and type.
                ProcedureName = star.Name;
                ProcedureType = star.Type;
                flightStrip.SetState(EntityState.ProcedureName, star.Name);
                flightStrip.SetState(EntityState.ProcedureType, star.Type.ToString());
            }

            base.UpdateFlightStrip(flightStrip);
        }

        public override string ToString(bool synth)
        {
            var star = GetStar();
            if (star != null)
                return $"{Receiver.ToString(synth)}, descend via {star.Name} arrival";
            return $"{Receiver.ToString(synth)}, descend via arrival";

        }
    }
}
