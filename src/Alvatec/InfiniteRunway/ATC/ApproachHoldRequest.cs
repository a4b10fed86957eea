/*
 * Builds the controller's hold instruction for approach, departure and center positions.
 * UpdateMessageOptions lays out a choice tree of hold point, then turn side, then hold altitude.
 * Sending works out which way the aircraft must turn to reach the stored Heading. ToString renders
 * the chosen path as spoken or written text, with a speed limit picked from the hold altitude, and
 * UpdateFlightStrip applies the same altitude bands to the strip. AircraftAltitude must be set
 * before UpdateMessageOptions, because it seeds the altitude choices.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [MessageMetadata (new ATCEntityType [] { ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center })]
    public class ApproachHoldRequest : ATCMessage
    {
        // Option codes are these integers as strings. The turn codes and the hold-point codes
        // reuse the same values, so a code only has meaning at its own depth in SelectedOptions.
        public const int LeftTurn = 0;
        public const int RightTurn = 1;
        public const int PresentPosition = 0;
        public const int OverWaypoint = 1;
        public const int Left360 = 2;
        public const int Right360 = 3;

        [ProtoMember(1)]
        public string WaypointName { get; set; }
        [ProtoMember(2)]
        public string WaypointICAO { get; set; }
        [ProtoMember(3)]
        public Coordinate WaypointLocation { get; set; }
        [ProtoMember (4)]
        public string WaypointType { get; set; }
        [ProtoMember(5)]
        public int Heading { get; set; }
        [ProtoMember(6)]
        public TurnDirection Direction { get; set; }
        // Not serialized: it only feeds the altitude choices when the options are built on the
        // sending side.
        [ProtoIgnore]
        public int AircraftAltitude { get; set; }

        public ApproachHoldRequest()
        {
            Label = "Request Hold";
        }

        public override void UpdateMessageOptions()
        {
            // One turns list is the children of both hold-point options below, so both branches
            // offer identical turn and altitude choices.
            List<MessageOption> turns = new List<MessageOption>();
            turns.Add(new MessageOption()
            {
                Label = "Left Turns",
                SynthetizableString = "Left Turns",
                Code = LeftTurn.ToString(),
                Children = ATCUtilities.GetHoldAltitudeOptions(AircraftAltitude)
            });

            turns.Add(new MessageOption()
            {
                Label = "Right Turns",
                SynthetizableString = "Right Turns",
                Code = RightTurn.ToString(),
                Children = ATCUtilities.GetHoldAltitudeOptions(AircraftAltitude)
            });

            List<MessageOption> options = new List<MessageOption>();

            // The waypoint branch is offered only when a name is set, and its Code is the name
            // itself rather than a numeric constant.
            if (!string.IsNullOrEmpty(WaypointName))
                options.Add(new MessageOption()
                {
                    Label = string.Format("At Waypoint ({0})", WaypointName),
                    Code = WaypointName,
                    Children = turns
                });
            options.Add(new MessageOption()
            {
                Label = "Present Position",
                Code = ApproachHoldRequest.PresentPosition.ToString(),
                Children = turns
            });
            // The 360 options have no children, so a selection of them ends at SelectedOptions[0];
            // ToString handles them before reaching any deeper index.
            options.Add(new MessageOption()
            {
                Label = "Make Left 360",
                Code = Left360.ToString()
            });
            options.Add(new MessageOption()
            {
                Label = "Make Right 360",
                Code = Right360.ToString()
            });

            MessageOptions.AddRange(options);
        }

        public override void Sending()
        {
            // Direction is serialized, so computing it here, before base.Sending, lets the
            // receiving side word the turn without the aircraft's live position.
            Direction = ApproachHoldRequest.GetHdgDiff(Receiver, Heading);
            base.Sending();
        }

        public override string ToString(bool synthesizable)
        {
            string message = string.Empty;

            if (SelectedOptions[0].Code == Left360.ToString())
                message = string.Format("{0}, make a left {1}",
                    Receiver.ToString(synthesizable),
                    synthesizable ? "3 60" : "360");
            else if (SelectedOptions[0].Code == Right360.ToString())
                message = string.Format("{0}, make a right {1}",
                    Receiver.ToString(synthesizable),
                    synthesizable ? "3 60" : "360");
            else
            {
                // Spoken name of the hold fix. A VOR is spelled letter by letter when synthesized,
                // and any other non-empty type is appended as-is, e.g. ABC with type NDB gives
                // 'ABC NDB'.
                string indicator = WaypointName;
                if (WaypointType == "VOR")
                {
                    if (synthesizable)
                        indicator += " V O R";
                    else
                        indicator += " VOR";
                }
                else if (!string.IsNullOrEmpty(WaypointType))
                    indicator += " " + WaypointType;

                // SelectedOptions[1] is the turn choice and [3] the hold altitude, giving 'hold
                // present position at <altitude>, Left Turns'.
                if (SelectedOptions[0].Code == PresentPosition.ToString())
                    message = string.Format("{0}, {1} at {2}, {3}",
                        Receiver.ToString(synthesizable),
                        "hold present position",
                        SelectedOptions[3].ToString(synthesizable),
                        SelectedOptions[1]);
                else
                {
                    // Heading is zero-padded to three digits, e.g. 90 becomes '090', before the
                    // spoken form spaces it out.
                    string hdgString = ATCUtilities.InsertSpaces(Heading.ToString("D3", CultureInfo.InvariantCulture), true);
                    message = string.Format("{0}, turn {4} heading {5} and hold over {1} at {2}, {3}",
                        Receiver.ToString(synthesizable),
                        indicator,
                        SelectedOptions[3].ToString(synthesizable),
                        SelectedOptions[1],
                        Direction,
                        synthesizable ? hdgString : Heading.ToString("D3", CultureInfo.InvariantCulture));
                }

                // Speed limit by hold altitude: 15000 gives 260 knots, 10000 gives 230, and 6001
                // or less gives 200. int.Parse throws FormatException if the altitude Code is not
                // an integer. UpdateFlightStrip repeats these bands, so both places must change
                // together.
                int altitude = int.Parse(SelectedOptions[3].Code);
                if (altitude > 14000)
                    message += ", do not exceed 260 knots";
                else if (altitude > 6001)
                    message += ", do not exceed 230 knots";
                else if (altitude <= 6001)
                    message += ", do not exceed 200 knots";
            }

            return message;
        }

        internal override void UpdateFlightStrip(ATCFlightStrip flightStrip)
        {
            // The heading state is set unconditionally. The speed states are set only when a
            // fourth selected option exists and is in the altitude group, which excludes the 360
            // choices.
            flightStrip.SetState(EntityState.AssignedHeading, Heading.ToString());

            if (SelectedOptions.Count > 3 && SelectedOptions[3].MessageGroup == EntityState.AssignedAltitude)
            {
                int alt = int.Parse(SelectedOptions[3].Code);
                if (alt > 14000)
                {
                    flightStrip.SetState(EntityState.AirspeedRequirement, AirspeedRequirement.Below.ToString());
                    flightStrip.SetState(EntityState.AssignedAirspeed, "260");
                }
                else if (alt > 6001)
                {
                    flightStrip.SetState(EntityState.AirspeedRequirement, AirspeedRequirement.Below.ToString());
                    flightStrip.SetState(EntityState.AssignedAirspeed, "230");
                }
                else if (alt <= 6001)
                {
                    flightStrip.SetState(EntityState.AirspeedRequirement, AirspeedRequirement.Below.ToString());
                    flightStrip.SetState(EntityState.AssignedAirspeed, "200");
                }
            }

            base.UpdateFlightStrip(flightStrip);
        }

        // Picks the turn from the current magnetic heading (yaw in degrees minus local variation)
        // to the target. Within 180 degrees the sign decides; otherwise the turn crosses north.
        // E.g. current 350 and target 10 gives diff 340, and 370 is not below 350, so Right.
        // Current 10 and target 350 gives Left. With no known position it returns Left.
        private static TurnDirection GetHdgDiff(WorldEntity receiver, int heading)
        {
            if (receiver.LastPosition != null)
            {
                int desiredHeading = heading;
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
