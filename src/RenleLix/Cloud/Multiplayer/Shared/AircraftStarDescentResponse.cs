/*
 * Builds the aircraft's reply in a STAR descent exchange. Sending fills the serialized procedure
 * name, type and response code from whichever parent message it answers. ToString reads back the
 * procedure when a name is set; otherwise it gives a stand-by or expect-vectors phrase chosen by
 * the response code.
 */
namespace RenleLix.Cloud.Multiplayer.Shared {
    using ProtoBuf;

    [ProtoContract()]
    [MessageMetadata(new ATCEntityType[] {
            ATCEntityType.Approach,
            ATCEntityType.Departure,
            ATCEntityType.Center})]
    public class AircraftStarDescentResponse : ATCMessage {
        [ProtoMember(1)]
        public string ProcedureName { get; set; }
        [ProtoMember(2)]
        public RenleLix.Cloud.Models.DataTransfer.ATCProcedureType ProcedureType { get; set; }
        [ProtoMember(3)]
        public string ResponseType { get; set; }

        public AircraftStarDescentResponse() {
            this.Label = "Reply";
            ParentMessages.Add(typeof(ApproachStarDescentRequest));
            ParentMessages.Add(typeof(ApproachStarDescentResponse));
        }

        public override bool IsAcknowledge { get { return true; } }

        public override void Sending() {
            // Without a parent the name is cleared, so ToString takes the no-procedure branch.
            if (ParentMessage != null) {
                if (ParentMessage is AircraftStarDescentRequest) {
                    AircraftStarDescentRequest message = (ParentMessage as AircraftStarDescentRequest);
                    // Name and type are copied only when the parent carries a non-empty name;
                    // otherwise the earlier values stay.
                    if (!string.IsNullOrEmpty(message.ProcedureName)) {
                        this.ProcedureName = message.ProcedureName;
                        this.ProcedureType = message.ProcedureType;
                    }
                }
                if (ParentMessage is ApproachStarDescentRequest) {
                    ApproachStarDescentRequest message = (ParentMessage as ApproachStarDescentRequest);
                    if (!string.IsNullOrEmpty(message.ProcedureName)) {
                        this.ProcedureName = message.ProcedureName;
                        this.ProcedureType = message.ProcedureType;
                    }
                } else if (ParentMessage is ApproachStarDescentResponse) {
                    ApproachStarDescentResponse message = (ParentMessage as ApproachStarDescentResponse);
                    // The controller's first selected option code becomes ResponseType. The
                    // procedure is copied only when that code is Approved and a name is present.
                    if (message.SelectedOptions.Count > 0) {
                        this.ResponseType = message.SelectedOptions[0].Code;
                        if ((this.ResponseType == ApproachStarDescentResponse.Approved) && (!string.IsNullOrEmpty(message.ProcedureName))) { 
                            this.ProcedureName = message.ProcedureName;
                            this.ProcedureType = message.ProcedureType;
                        }
                    }
                }
            } else {
                this.ProcedureName = string.Empty;
            }
            base.Sending();
        }

        public override string ToString(bool synth) {
            // Example: a STAR name gives "Descending via <name> arrival, <emitter>"; any other
            // type gives "Climbing via <name> departure, <emitter>".
            if (!string.IsNullOrEmpty(ProcedureName)) {
                string mssg = this.ProcedureName;
                if (synth) {
                    mssg = ATCUtilities.SynthesizeProcedureName(mssg);
                }
                return string.Format("{0} via {1} {2}, {3}", this.ProcedureType == Cloud.Models.DataTransfer.ATCProcedureType.STAR ? "Descending" : "Climbing", mssg, this.ProcedureType == Cloud.Models.DataTransfer.ATCProcedureType.STAR ? "arrival" : "departure", Emitter.ToString(synth));
            } else { 
                // With no procedure, SayApproachRequest gets "Stand by"; every other response
                // code, including none, gets the expect-vectors readback.
                if (this.ResponseType == ApproachStarDescentResponse.SayApproachRequest) {
                    return string.Format("Stand by, {0}", Emitter.ToString(synth));
                } else {
                    return string.Format("Copy, expecting vectors, {0}", Emitter.ToString(synth));
                }
            }
        }
    }
}
