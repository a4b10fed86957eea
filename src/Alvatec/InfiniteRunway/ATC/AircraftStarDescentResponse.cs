/*
 * Builds the pilot's reply within a STAR descent exchange with approach, departure or center.
 * Sending copies the procedure, and for a controller response also the chosen reply code, from the
 * parent message into this message's serialized fields. ToString then picks one of three phrases
 * from those fields. It counts as an acknowledgement and lists the approach request and response
 * as parents, which ties it to those messages as an answer.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(new ATCEntityType[]{
        ATCEntityType.Approach,
        ATCEntityType.Departure,
        ATCEntityType.Center})]
    [ProtoContract]
    public class AircraftStarDescentResponse : ATCMessage
    {
        [ProtoMember(1)]
        public string ProcedureName { get; set; }
        [ProtoMember(2)]
        public ATCProcedureType ProcedureType { get; set; }
        [ProtoMember(3)]
        public string ResponseType { get; set; }

        public AircraftStarDescentResponse()
            : base()
        {
            Label = "Reply";

            ParentMessages.Add(typeof(ApproachStarDescentRequest));
            ParentMessages.Add(typeof(ApproachStarDescentResponse));
        }

        public override bool IsAcknowledge
        {
            get
            {
                return true;
            }
        }

        public override void Sending()
        {
            // Without a parent, the procedure name is cleared, which makes ToString fall through
            // to the reply-code phrases.
            if (ParentMessage != null)
            {
                if (ParentMessage is AircraftStarDescentRequest)
                {
                    var response = ParentMessage as AircraftStarDescentRequest;
                    if (!string.IsNullOrEmpty(response.ProcedureName))
                    {
                        ProcedureName = response.ProcedureName;
                        ProcedureType = response.ProcedureType;
                    }
                }
                // This check is not chained to the one above; the following else-if only runs when
                // the parent is not an approach request.
                if (ParentMessage is ApproachStarDescentRequest)
                {
                    var request = ParentMessage as ApproachStarDescentRequest;
                    if (!string.IsNullOrEmpty(request.ProcedureName))
                    {
                        ProcedureName = request.ProcedureName;
                        ProcedureType = request.ProcedureType;
                    }
                }
                else if (ParentMessage is ApproachStarDescentResponse)
                {
                    ApproachStarDescentResponse arrivalProcedureResponse = ParentMessage as ApproachStarDescentResponse;
                    // The first selected option's code becomes ResponseType, and the procedure is
                    // copied only when that code equals Approved; any other code leaves
                    // ProcedureName as it was. With no selected option, neither field changes.
                    if (arrivalProcedureResponse.SelectedOptions.Count > 0)
                    {
                        ResponseType = arrivalProcedureResponse.SelectedOptions[0].Code;
                        if (ResponseType == ApproachStarDescentResponse.Approved)
                        {
                            if (!string.IsNullOrEmpty(arrivalProcedureResponse.ProcedureName))
                            {
                                ProcedureName = arrivalProcedureResponse.ProcedureName;
                                ProcedureType = arrivalProcedureResponse.ProcedureType;
                            }
                        }
                    }
                }
            }
            else
            {
                ProcedureName = string.Empty;
            }

            base.Sending();
        }

        public override string ToString(bool synth)
        {
            // A non-empty ProcedureName takes precedence over ResponseType: a STAR reads
            // 'Descending via <name> arrival, <callsign>', any other type 'Climbing via <name>
            // departure, <callsign>'. With no name, the SayApproachRequest code gives a stand-by
            // phrase, and every other case, including no parent, gives the vectors phrase.
            if (!string.IsNullOrEmpty(ProcedureName))
            {
                string procedureName = ProcedureName;

                if (synth)
                {
                    procedureName = ATCUtilities.SynthesizeProcedureName(procedureName);
                }
                return string.Format("{0} via {1} {2}, {3}",
                    ProcedureType == ATCProcedureType.STAR ? "Descending" : "Climbing",
                    procedureName,
                    ProcedureType == ATCProcedureType.STAR ? "arrival" : "departure",
                    Emitter.ToString(synth));
            }
            else if (ResponseType == ApproachStarDescentResponse.SayApproachRequest)
            {
                return string.Format("Stand by, {0}", Emitter.ToString(synth));
            }
            else
            {
                return string.Format("Copy, expecting vectors, {0}", Emitter.ToString(synth));
            }
        }
    }
}
