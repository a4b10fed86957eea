/*
 * Lets the controller answer an aircraft's STAR descent request by approving it, refusing with
 * vectors, or asking for the approach request. It is shown only when the parent message is that
 * request, and the same check gates the options, so the three choices are added only in that case.
 * When sent, it copies the last STAR from the receiver's flight plan into its serialized fields
 * and the strip states.
 */
using System;
using System.Linq;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
	[ProtoContract]
	[MessageMetadata(targets: new[]{ ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center})]
	public  class ApproachStarDescentResponse: ATCMessage 
	{
        [ProtoMember(1)]
        public string ProcedureName { get; set; }
        [ProtoMember(2)]
        public Models.DataTransfer.ATCProcedureType ProcedureType { get; set; }
        // Option codes for the three answers, stored as the strings 0, 1 and 2 in
        // MessageOption.Code.
        public static readonly string Unable = "0";
        public static readonly string Approved = "1";
        public static readonly string SayApproachRequest = "2";

        public ApproachStarDescentResponse(): base()
		{
			Label = "Respond to STAR Descent Request";
            ParentMessages.Add(typeof(AircraftStarDescentRequest));
		}

        public override bool CanShow(ATCFlightStrip strip, MessageBase lastReceivedMessage)
        {
            var result = true;
            // Resets the label on each check; any other parent, including none, hides the message.
            if (ParentMessage is AircraftStarDescentRequest)
            {
                Label = "Respond to STAR Descent Request";
            }
            else
            {

                result = false;
            }

            return result;
        }




        // Uses the same lookup as the request: the last STAR in the receiver's flight plan, or
        // null when the strip, plan, item list or STAR is missing.
        private Models.DataTransfer.FlightPlanItem GetStar()
        {
            var strip = ATCFlightStripsManager.GetFlightStrip(Receiver.ID);
            if(strip != null &&  strip.FlightPlan != null && strip.FlightPlan.FlightPlanItems != null)
            {
              var star =  strip.FlightPlan.FlightPlanItems.Where(x => x.Type == Models.DataTransfer.ATCProcedureType.STAR).LastOrDefault();
              if(star != null )
                    return star;
            }
            return null;

        }

        public override void UpdateMessageOptions()
        {
            if(ParentMessage is AircraftStarDescentRequest)
            {
                MessageOptions.Add(new MessageOption()
                {
                    Label = "Approve", FullString = "proceed as requested",
                    SynthetizableString = "proceed as requested",
                    Code = Approved
                });

                MessageOptions.Add(new MessageOption()
                {
                    Label = "Unable",
                    FullString = "unable, expect vectors",
                    SynthetizableString = "unable, expect vectors",
                    Code = Unable
                });
                MessageOptions.Add(new MessageOption()
                {
                    Label = "Say Appproach Request",
                    FullString = "say approach request at destination",
                    SynthetizableString = "say approach request at destination",
                    Code = SayApproachRequest
                });
            }
            base.UpdateMessageOptions();
        }

        public override void Sending()
        {
            base.Sending();
        }

        // Without a STAR, the serialized fields and strip states are left unchanged, and the base
        // update still runs.
        internal override void UpdateFlightStrip(ATCFlightStrip flightStrip)
        {
            var star = GetStar();
            if(star != null)
            {
            ProcedureName = star.Name;
                ProcedureType = star.Type;
                flightStrip.SetState(EntityState.ProcedureName, star.Name);
                flightStrip.SetState(EntityState.ProcedureType, star.Type.ToString());
            }

            base.UpdateFlightStrip(flightStrip);
        }
        public override string ToString(bool synth)
        {
            // With no option selected, it reads as a descent clearance that names the STAR when
            // one is found. Otherwise the first selected answer follows the receiver.
            if (SelectedOptions.Count == 0)
            {
                var star = GetStar();
                if (star != null)
                    return $"{Receiver.ToString(synth)}, descend via {star.Name}";
                return $"{Receiver.ToString(synth)}, descend via STAR";
            }
            return $"{Receiver.ToString(synth)}, {SelectedOptions[0].ToString(synth)}";

        }
    }
}
