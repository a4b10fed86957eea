/*
 * Produces the aircraft's readback of a hold or 360 instruction from ApproachHoldRequest. Updating
 * the options copies the waypoint, heading and turn direction from the parent request. ToString
 * chooses the wording from the code of the first parent option and fills the remaining slots from
 * the parent's options at indexes 3 and 1.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class AircraftHoldResponse : ATCMessage
    {
        [ProtoMember(1)]
        public string WaypointName { get; set; }

        [ProtoMember(2)]
        public string WaypointICAO { get; set; }

        [ProtoMember(3)]
        public Coordinate WaypointLocation { get; set; }

        [ProtoMember(4)]
        public string WaypointType { get; set; }

        [ProtoMember(5)]
        public int Heading { get; set; }

        [ProtoMember(6)]
        public TurnDirection Direction { get; set; }

        public AircraftHoldResponse()
        {
            Label = "Reply";
            this.ParentMessages.Add(typeof(ApproachHoldRequest));
        }

        public override bool IsAcknowledge
        {
            get
            {
                return true;
            }
        }

        public override void UpdateMessageOptions()
        {
            // If the parent is not an ApproachHoldRequest, the waypoint fields keep their current
            // values; base processing runs either way.
            ApproachHoldRequest req = (this.ParentMessage as ApproachHoldRequest);
            if (req != null)
            {
                WaypointName = req.WaypointName;
                WaypointICAO = req.WaypointICAO;
                WaypointLocation = req.WaypointLocation;
                WaypointType = req.WaypointType;
                Direction = req.Direction;
                Heading = req.Heading;
            }
            base.UpdateMessageOptions();
        }

        public override string ToString(bool synthesizable)
        {
            string retVal = string.Empty;
            // Codes "2" and "3" read back a left or right 360; speech gets "3 60" instead of
            // "360".
            if (ParentMessageOptions[0].Code == 2.ToString())
            {
                retVal = string.Format("Making a left {0}, {1}", synthesizable ? "3 60" : "360", Emitter.ToString(synthesizable));
            }
            else if (ParentMessageOptions[0].Code == 3.ToString())
            {
                retVal = string.Format("Making a right {0}, {1}", synthesizable ? "3 60" : "360", Emitter.ToString(synthesizable));
            }
            else
            {
                string waypointName = this.WaypointName;
                // VOR waypoints get the type spelled out for speech. Other non-empty types are
                // appended as stored, and an empty type adds nothing.
                if (this.WaypointType == "VOR")
                {
                    if (synthesizable)
                    {
                        waypointName += " V O R";
                    }
                    else
                    {
                        waypointName += " VOR";
                    }
                }
                else if (!string.IsNullOrEmpty(this.WaypointType))
                {
                    waypointName += " " + this.WaypointType;
                }

                // Code "0" means holding at the present position, so no heading or waypoint is
                // read.
                if (ParentMessageOptions[0].Code == 0.ToString())
                {
                    retVal = string.Format("{0} at {1}, {2}, {3}", "Holding present position", ParentMessageOptions[3].ToString(synthesizable), ParentMessageOptions[1], Emitter.ToString(synthesizable));
                }
                else
                {
                    // D3 pads the heading to three digits with the invariant culture, so 90
                    // becomes "090". The spaced form from InsertSpaces is used for speech.
                    string assignedHeading = ATCUtilities.InsertSpaces(Heading.ToString("D3", System.Globalization.CultureInfo.InvariantCulture), true);

                    // Direction is printed by its enum name. ParentMessageOptions[1] is formatted
                    // by its default ToString, not the synth variant.
                    retVal = string.Format("Turn {0} heading {1} and hold over {2} at {3}, {4}, wilco, {5}", this.Direction, synthesizable ? assignedHeading : Heading.ToString("D3", System.Globalization.CultureInfo.InvariantCulture),
                        waypointName, ParentMessageOptions[3].ToString(synthesizable), ParentMessageOptions[1], Emitter.ToString(synthesizable));
                }
            }
            return retVal;
        }
    }
}
