/*
 * Builds the missed-approach instruction for approach, departure and center positions, offering
 * altitude with heading or altitude alone. Sending reads the chosen targets and stores whether the
 * aircraft must climb or descend and which way it must turn. ToString words the clearance from
 * those stored values, so Sending must run first on the sending side. Both values are serialized
 * so the receiver can render the text too. UpdateFlightStrip clears any speed restriction on the
 * strip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [MessageMetadata (new ATCEntityType [] { ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center })]
    public class ApproachMissedApproachRequest : ATCMessage
    {
        public const int Heading = 0;
        public const int Altitude = 1;

        // Codes of the vectoring choices, compared as strings against SelectedOptions[0].Code.
        public const int HeadingAndAlt = 0;
        public const int HeadingOnly = 1;
        public const int AltitudeOnly = 2;
        public const int ResumeOwnNav = 3;

        public ApproachMissedApproachRequest()
        {
            Label = "Missed Approach Instructions";
        }

        [ProtoMember(1)]
        public TurnDirection Direction { get; set; }
        [ProtoMember(2)]
        public AltitudeChange Climb { get; set; }

        public override void UpdateMessageOptions()
        {
            List<MessageOption> tags = GetVectoringOptions();
            MessageOptions.AddRange(tags);
        }

        internal override void UpdateFlightStrip(ATCFlightStrip flightStrip)
        {
            // A missed approach drops both the speed requirement and the assigned speed before the
            // base strip update runs.
            flightStrip.RemoveState(EntityState.AirspeedRequirement);
            flightStrip.RemoveState(EntityState.AssignedAirspeed);

            base.UpdateFlightStrip(flightStrip);
        }

        protected static List<MessageOption> GetVectoringOptions()
        {
            List<MessageOption> options = new List<MessageOption>();
            // In the combined branch each altitude choice leads on to heading choices. The second
            // list, built with null, ends at the altitude.
            List<MessageOption> altitude = ATCUtilities.GetAltitudeOptions(ATCUtilities.GetHeadingOptions(null));
            options.Add(new MessageOption()
            {
                Label = "Altitude and Heading",
                Code = HeadingAndAlt.ToString(),
                Children = altitude
            });
            altitude = ATCUtilities.GetAltitudeOptions(null);
            options.Add(new MessageOption()
            {
                Label = "Altitude",
                Code = AltitudeOnly.ToString(),
                Children = altitude
            });

            return options;
        }

        public override void Sending()
        {
            // The fixed indexes assume the path depth of those trees: [0] vectoring type, [2]
            // altitude, [3] heading. Each Tag must hold an int, or the cast throws
            // InvalidCastException.
            MessageOption tag = SelectedOptions[0];
            if (tag.Code == HeadingAndAlt.ToString())
            {
                MessageOption alt = SelectedOptions[2];
                Climb = ATCUtilities.GetAltDiff(Receiver, (int)alt.Tag);

                MessageOption hdg = SelectedOptions[3];
                Direction = GetHdgDiff(Receiver, hdg);
            }
            else if (tag.Code == AltitudeOnly.ToString())
            {
                MessageOption alt = SelectedOptions[2];
                Climb = ATCUtilities.GetAltDiff(Receiver, (int)alt.Tag);
            }
            base.Sending();
        }

        public override string ToString(bool synth)
        {
            MessageOption vectoring = SelectedOptions[0];

            return GetVectoringString(synth, vectoring.Code);
        }

        protected string GetVectoringString(bool synth, string vectoringType)
        {
            // Finds altitude and heading by message group rather than by index, so path depth does
            // not matter here. FirstOrDefault yields null when no selected option has that group.
            MessageOption alt = SelectedOptions.Where(x => x.MessageGroup == EntityState.AssignedAltitude).FirstOrDefault();
            MessageOption hdg = SelectedOptions.Where(x => x.MessageGroup == EntityState.AssignedHeading).FirstOrDefault();

            string message = string.Empty;
            // Any other vectoring code leaves the message as an empty string.
            if (vectoringType == HeadingAndAlt.ToString())
            {
                message = string.Format("{0}, Execute Missed Approach, Turn {1} Heading {2}, {3} {4}",
                    Receiver.ToString(synth),
                    Direction,
                    hdg.ToString(synth),
                    Climb == AltitudeChange.Climb ? "Climb and Maintain" : "Descend and Maintain",
                    alt.ToString(synth));
            }
            else if (vectoringType == AltitudeOnly.ToString())
            {
                message = string.Format("{0}, Execute Missed Approach, {1} {2}",
                    Receiver.ToString(synth),
                    Climb == AltitudeChange.Climb ? "Climb and Maintain" : "Descend and Maintain",
                    alt.ToString(synth));
            }
            return message;
        }

        // Same shortest-turn rule as the hold request, with the target read from the option's Tag.
        // E.g. current 350 and target 10 gives Right, and current 90 and target 45 gives Left. No
        // known position gives Left.
        private static TurnDirection GetHdgDiff(WorldEntity receiver, MessageOption heading)
        {
            if (receiver.LastPosition != null)
            {
                int desiredHeading = (int)heading.Tag;
                float magneticVariation = ATCAviationDataManager.AviationDataManger.GetMagneticVariation(receiver.LastPosition.Location);
                float actualHeading = MathHelper.ToDegrees(receiver.LastPosition.Yaw) - magneticVariation;

                float diff = actualHeading - desiredHeading;
                if (Math.Abs(actualHeading - desiredHeading) < 180)
                {
                    if (desiredHeading < actualHeading)
                        return TurnDirection.Left;
                    else
                        return TurnDirection.Right;
                }
                if (diff > 0)
                {
                    if (desiredHeading + 360 < actualHeading)
                        return TurnDirection.Left;
                    else
                        return TurnDirection.Right;
                }

                if (desiredHeading + 360 < actualHeading)
                    return TurnDirection.Right;
                else
                    return TurnDirection.Left;
            }
            return TurnDirection.Left;
        }
    }
}
