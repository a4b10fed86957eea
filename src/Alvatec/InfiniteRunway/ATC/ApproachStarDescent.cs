/*
 * Holds three controller messages for the arrival phase. ApproachStarDescentRequest appears only
 * when the receiver's flight plan has a STAR item and names itself after the last one.
 * ApproachStarDescentResponse answers AircraftStarDescentRequest with approve, unable or
 * say-request options. Both look up the STAR the same way and copy its name and type into the
 * flight strip when the strip is updated. ApproachFlightFollowingResponse answers
 * AircraftFlightFollowingRequest. It clears the strip's current runway and phrases the reply with
 * the destination code from the parent's first option.
 */
using Alvatec.InfiniteRunway.ATC;
using ProtoBuf;
using System;
using System.Linq;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [MessageMetadata(new ATCEntityType[]
    {
        ATCEntityType.Approach,
        ATCEntityType.Departure,
        ATCEntityType.Center
    })]
    public class ApproachStarDescentRequest : ATCMessage
    {
        [ProtoMember(1)]
        public string ProcedureName { get; set; }

        [ProtoMember(2)]
        public ATCProcedureType ProcedureType { get; set; }

        public ApproachStarDescentRequest()
        {
            // Left empty here; CanShow fills it in once a STAR is found.
            Label = string.Empty;
        }

        public override bool CanShow(ATCFlightStrip strip, MessageBase lastReceivedMessage)
        {
            // base.CanShow is not consulted. Visibility depends only on GetStar, and the Label is
            // set as a side effect.
            var result = true;
            var star = GetStar();
            if (star == null)
            {
                result = false;
            }
            else
            {
                Label = string.Format("Request Descent via {0} STAR", star.Name);
            }

            return result;
        }

        // Returns the last STAR in the receiver's flight plan items. For example, items [SID, STAR
        // A, STAR B] return STAR B. It returns null when there is no strip, plan, item list or
        // STAR.
        private FlightPlanItem GetStar()
        {
            var strip = ATCFlightStripsManager.GetFlightStrip(Receiver.ID);
            if (strip != null && strip.FlightPlan != null
                && strip.FlightPlan.FlightPlanItems != null)
            {
                return strip.FlightPlan.FlightPlanItems.Where(x => x.Type == ATCProcedureType.STAR).LastOrDefault();
            }

            return null;
        }

        // Copies the STAR into the serialized fields and into the strip's ProcedureName and
        // ProcedureType state, with the type stored as its enum name. When there is no STAR,
        // nothing is recorded before the base update.
        internal override void UpdateFlightStrip(ATCFlightStrip flightStrip)
        {
            var star = GetStar();
            if (star != null)
            {
                ProcedureName = star.Name;
                ProcedureType = star.Type;
                flightStrip.SetState(EntityState.ProcedureName, star.Name);
                flightStrip.SetState(EntityState.ProcedureType, star.Type.ToString());
            }

            base.UpdateFlightStrip(flightStrip);
        }

        // Reads the STAR again at call time instead of using ProcedureName, so the text follows
        // the current flight plan.
        public override string ToString(bool synth)
        {
            var star = GetStar();
            if (star != null)
            {
                return string.Format("{0}, descend via {1} arrival",
                    Receiver.ToString(synth), star.Name);
            }
            else
            {
                return string.Format("{0}, descend via arrival",
                    Receiver.ToString(synth));
            }
        }
    }

    [ProtoContract]
    [MessageMetadata(new ATCEntityType[]
    {
        ATCEntityType.Approach,
        ATCEntityType.Departure,
        ATCEntityType.Center
    })]
    public class ApproachStarDescentResponse : ATCMessage
    {
        // These are option Codes for the three replies, set on the options in
        // UpdateMessageOptions.
        public static readonly string Unable = "0";
        public static readonly string Approved = "1";
        public static readonly string SayApproachRequest = "2";

        [ProtoMember(1)]
        public string ProcedureName { get; set; }

        [ProtoMember(2)]
        public ATCProcedureType ProcedureType { get; set; }

        public ApproachStarDescentResponse()
        {
            Label = "Respond to STAR Descent Request";
            ParentMessages.Add(typeof(AircraftStarDescentRequest));
        }

        public override bool CanShow(ATCFlightStrip strip, MessageBase lastReceivedMessage)
        {
            var response = true;

            // Shown only in reply to an AircraftStarDescentRequest.
            if (ParentMessage is AircraftStarDescentRequest)
            {
                Label = "Respond to STAR Descent Request";
            }
            else
            {
                response = false;
            }
            return response;
        }

        // Uses the same lookup as ApproachStarDescentRequest.GetStar: the last STAR in the
        // receiver's flight plan, or null.
        private FlightPlanItem GetStar()
        {
            var strip = ATCFlightStripsManager.GetFlightStrip(Receiver.ID);
            if (strip != null && strip.FlightPlan != null
                && strip.FlightPlan.FlightPlanItems != null)
            {
                return strip.FlightPlan.FlightPlanItems.Where(x => x.Type == ATCProcedureType.STAR).LastOrDefault();
            }

            return null;
        }

        public override void UpdateMessageOptions()
        {
            // The three reply options are added only when the parent is an
            // AircraftStarDescentRequest. The base method runs in either case.
            var message = ParentMessage as AircraftStarDescentRequest;
            if (message != null)
            {
                MessageOptions.Add(new MessageOption() { Label = "Approve", FullString = "proceed as requested", SynthetizableString = "proceed as requested", Code = Approved });
                MessageOptions.Add(new MessageOption() { Label = "Unable", FullString = "unable, expect vectors", SynthetizableString = "unable, expect vectors", Code = Unable });
                MessageOptions.Add(new MessageOption() { Label = "Say Appproach Request", FullString = "say approach request at destination", SynthetizableString = "say approach request at destination", Code = SayApproachRequest });
            }

            base.UpdateMessageOptions();
        }

        public override void Sending()
        {
            base.Sending();
        }

        // Records the STAR in the strip in the same way as the request message does.
        internal override void UpdateFlightStrip(ATCFlightStrip flightStrip)
        {
            var star = GetStar();
            if (star != null)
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
            // With no selection, the reply falls back to "descend via <STAR name>", or to the
            // generic "descend via STAR" without a STAR. Otherwise the first selected option's
            // ToString(synth) follows the receiver.
            if (SelectedOptions.Count == 0)
            {
                var star = GetStar();
                if (star != null)
                {
                    return string.Format("{0}, descend via {1}",
                        Receiver.ToString(synth), star.Name);
                }
                return string.Format("{0}, descend via STAR",
                        Receiver.ToString(synth));
            }
            else
            {
                return string.Format("{0}, {1}",
                    Receiver.ToString(synth), SelectedOptions[0].ToString(synth));
            }
        }
    }

    [ProtoContract]
    [MessageMetadata(new ATCEntityType[]
    {
        ATCEntityType.Approach,
        ATCEntityType.Departure,
        ATCEntityType.Center
    })]
    public class ApproachFlightFollowingResponse : ATCMessage
    {
        public ApproachFlightFollowingResponse()
        {
            Label = "Respond to Flight Following Request";
            ParentMessages.Add(typeof(AircraftFlightFollowingRequest));
        }

        public override void UpdateMessageOptions()
        {
            // A single "Send" option carries the FlightFollowing guidance code under the
            // ATCGuidance message group.
            MessageOptions.Add(new MessageOption()
            {
                Label = "Send",
                FullString = "proceed on course to",
                SynthetizableString = "proceed on course to",
                MessageGroup = EntityState.ATCGuidance,
                Code = ATCGuidanceType.FlightFollowing.ToString()
            });

            base.UpdateMessageOptions();
        }

        internal override void UpdateFlightStrip(ATCFlightStrip flightStrip)
        {
            // Removes the current runway from the strip before the base update.
            flightStrip.RemoveState(EntityState.CurrentRunway);

            base.UpdateFlightStrip(flightStrip);
        }

        public override string ToString(bool synth)
        {
            // The first option of the parent request supplies the destination code. An empty code
            // gives the plain "roger, proceed on course" reply. Otherwise the airport's
            // SynthesizedName replaces the code when it is known.
            var destination = ParentMessageOptions[0].Code;
            if (string.IsNullOrEmpty(destination))
            {
                return string.Format("{0}, roger, proceed on course",
                    Receiver.ToString(synth));
            }
            else
            {
                var airport = ATCAviationDataManager.AviationDataManger.GetAirport(destination);
                if (airport != null)
                {
                    destination = airport.SynthesizedName;
                }

                return string.Format("{0}, {1} {2}",
                    Receiver.ToString(synth), SelectedOptions[0].ToString(synth), destination);
            }
        }

        public override string GetShortcutName()
        {
            // A shortcut name is returned only for the no-destination case. With a destination
            // this method returns string.Empty.
            if (string.IsNullOrEmpty(ParentMessageOptions[0].Code))
            {
                return "Proceed on course";
            }
            return string.Empty;
        }
    }

}
