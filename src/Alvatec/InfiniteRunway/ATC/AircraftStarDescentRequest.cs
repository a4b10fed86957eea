/*
 * Builds the pilot's request to descend via the STAR in its filed flight plan, offered to
 * approach, departure and center controllers. GetStar finds that STAR from the emitter's flight
 * strip. CanShow uses it to decide whether the request is offered at all. UpdateMessageOptions
 * copies its name and type into the serialized fields and the label, and ToString renders the
 * radio phrase from those fields.
 */
using System;
using ProtoBuf;
using System.Linq;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(new ATCEntityType[]{
        ATCEntityType.Approach,
        ATCEntityType.Departure,
        ATCEntityType.Center})]
    [ProtoContract]
    public class AircraftStarDescentRequest : ATCMessage
    {
        [ProtoMember(1)]
        public string ProcedureName { get; set; }
        [ProtoMember(2)]
        public ATCProcedureType ProcedureType { get; set; }

        public AircraftStarDescentRequest()
            : base()
        {
            Label = string.Empty;
        }

        public override void UpdateMessageOptions()
        {
            // When no STAR is found, ProcedureName and ProcedureType keep whatever they held
            // before and only the generic label is set.
            var fp = GetStar();

            if (fp != null)
            {
                ProcedureName = fp.Name;
                ProcedureType = fp.Type;

                Label = string.Format("Request Descent via {0}", fp.Name);
            }
            else
                Label = "Request Descent via STAR";

            base.UpdateMessageOptions();
        }

        private FlightPlanItem GetStar()
        {
            var fs = ATCFlightStripsManager.GetFlightStrip(Emitter.ID);
            if (fs != null && fs.FlightPlan != null && fs.FlightPlan.FlightPlanItems != null)
            {
                // Takes the last STAR item in plan order, so a plan listing two STARs yields the
                // second; returns null if the strip, plan or item list is missing or holds no
                // STAR.
                return fs.FlightPlan.FlightPlanItems.Where(x => x.Type == ATCProcedureType.STAR).LastOrDefault();
            }
            return null;
        }

        public override bool CanShow(ATCFlightStrip strip, MessageBase lastReceivedMessage)
        {
            // The strip and last-message arguments are not used; whether the request is offered
            // depends only on the emitter's own flight plan.
            var starItem = GetStar();
            if (starItem != null)
                return true;

            return false;
        }

        public override string ToString(bool synth)
        {
            string procedureName = ProcedureName;

            if (synth)
            {
                procedureName = ATCUtilities.SynthesizeProcedureName(procedureName);
            }

            // Any type other than STAR is worded as a climb via a departure; a STAR gives
            // '<callsign>, requesting descent via <name> arrival'.
            return string.Format("{0}, requesting {1} via {2} {3}",
                Emitter.ToString(synth),
                ProcedureType == ATCProcedureType.STAR ? "descent" : "climb",
                procedureName,
                ProcedureType == ATCProcedureType.STAR ? "arrival" : "departure");
        }
    }
}
