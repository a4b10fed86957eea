/*
 * Builds the aircraft's request to fly its filed arrival procedure. The last STAR in the emitter's
 * flight plan drives everything: CanShow offers the message only when one exists,
 * UpdateMessageOptions copies its name and type into serialized fields and the label, and ToString
 * builds the text from those fields.
 */
namespace RenleLix.Cloud.Multiplayer.Shared {
    using ProtoBuf;
    using System.Linq;

    [ProtoContract()]
    [MessageMetadata(new ATCEntityType[] {
            ATCEntityType.Approach,
            ATCEntityType.Departure,
            ATCEntityType.Center})]
    public class AircraftStarDescentRequest : ATCMessage {
        [ProtoMember(1)]
        public string ProcedureName { get; set; }
        [ProtoMember(2)]
        public RenleLix.Cloud.Models.DataTransfer.ATCProcedureType ProcedureType { get; set; }

        public AircraftStarDescentRequest() {
            this.Label = string.Empty;
        }

        public override void UpdateMessageOptions() {
            // The fields are filled here, before sending, so the request carries the procedure
            // name and type to the receiver.
            var star = GetStar();
            if (star != null) {
                this.ProcedureName = star.Name;
                this.ProcedureType = star.Type;
                this.Label = string.Format("Request Descent via {0}", star.Name);
            } else { 
                this.Label = "Request Descent via STAR";
            }
            base.UpdateMessageOptions();
        }

        RenleLix.Cloud.Models.DataTransfer.FlightPlanItem GetStar() {
            ATCFlightStrip fs = ATCFlightStripsManager.GetFlightStrip(Emitter.ID);
            if ((fs != null) && (fs.FlightPlan != null) && (fs.FlightPlan.FlightPlanItems != null)) {
                // When the plan lists several STARs, the last one is used; the result is null when
                // there is none or when the strip or plan is missing.
                return fs.FlightPlan.FlightPlanItems.Where(x => x.Type == Cloud.Models.DataTransfer.ATCProcedureType.STAR).LastOrDefault();
            }
            return null;
        }

        // This replaces the base rules: visibility depends only on whether a STAR is found.
        public override bool CanShow(ATCFlightStrip strip, MessageBase lastReceivedMessage) {
            if (GetStar() != null) {
                return true;
            }
            return false;
        }

        public override string ToString(bool synth) {
            string mssg = this.ProcedureName;
            if (synth) {
                mssg = ATCUtilities.SynthesizeProcedureName(mssg);
            }
            // A STAR reads "descent ... arrival"; any other procedure type reads "climb ...
            // departure".
            return string.Format("{0}, requesting {1} via {2} {3}", Emitter.ToString(synth), this.ProcedureType == Cloud.Models.DataTransfer.ATCProcedureType.STAR ? "descent" : "climb", mssg, this.ProcedureType == Cloud.Models.DataTransfer.ATCProcedureType.STAR ? "arrival" : "departure");
        }
    }
}
