/*
 * Builds a hold instruction for approach, departure or center, keeping the waypoint details in
 * step with the selection model at option index 2. Each property setter stores its value in a
 * field. When Options[2].Model is an ApproachHoldSelection, the setter also copies the value into
 * that model. Sending reads the model back through the same setters, so the fields hold the
 * controller's final choice, and UpdateFlightStrip then copies those fields and the leg selections
 * at slots 3 to 5 onto the strip.
 */
using Alvatec.Common;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Approach Message Request for Hold
    /// </summary>
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class ApproachHoldRequest: ATCMessage
    {
        /// <summary>
        /// These are choice index constants: LeftTurn and RightTurn for the turn side, and
        /// PresentPosition through Right360 for the hold type.
        /// </summary>
        public const int LeftTurn = 0;
        public const int RightTurn = 1;
        public const int PresentPosition = 0;
        public const int OverWaypoint = 1;
        public const int Left360 = 2;
        public const int Right360 = 3;
        
        /// <summary>
        /// UpdateFlightStrip reads these fields rather than the model, so the strip shows the
        /// values Sending last copied back.
        /// </summary>
        string waypointName = string.Empty;
        string waypointIcao = string.Empty;
        Coordinate waypointLocation;
        string waypointType = string.Empty;
        int heading;
        TurnDirection direction;
        int aircraftAltitude;

        [ProtoMember(1)]
        public string WaypointName
        {
            set
            {
                waypointName = value;
                // The is-test skips the model copy, but still keeps the field, when slot 2 carries
                // another model type or none.
                if (Options[2].Model is ApproachHoldSelection)
                {
                    var current = (ApproachHoldSelection)Options[2].Model;
                    current.Name = waypointName;
                }
            }
        }

        [ProtoMember(2)]
        public string WaypointICAO
        {
            set
            {
                waypointIcao = value;
                if (Options[2].Model is ApproachHoldSelection)
                {
                    var current = (ApproachHoldSelection)Options[2].Model;
                    current.Qualifier1 = waypointIcao;
                }
            }
        }

        [ProtoMember(3)]
        public Coordinate WaypointLocation
        {
            set
            {
                waypointLocation = value;
                if (Options[2].Model is ApproachHoldSelection)
                {
                    var current = (ApproachHoldSelection)Options[2].Model;
                    current.Location = value;
                }
            }
        }

        [ProtoMember(4)]
        public string WaypointType
        {
            set
            {
                waypointType = value;
                if (Options[2].Model is ApproachHoldSelection)
                {
                    var current = (ApproachHoldSelection)Options[2].Model;
                    current.Qualifier2 = waypointType;
                }
            }
        }

        [ProtoMember(5)]
        public int Heading
        {
            set
            {
                heading = value;
                if (Options[2].Model is ApproachHoldSelection)
                {
                    var current = (ApproachHoldSelection)Options[2].Model;
                    current.Heading = heading;
                }
            }
        }

        [ProtoMember(6)]
        public TurnDirection Direction
        {
            set
            {
                direction = value;

                if (Options[2].Model is ApproachHoldSelection)
                {
                    var current = (ApproachHoldSelection)Options[2].Model;
                    current.Direction = direction;
                }
            }
        }

        /// <summary>
        /// ProtoIgnore keeps this value out of the protobuf data, so only a setter call such as the
        /// one in Sending fills the field; until then it stays 0.
        /// </summary>
        [ProtoIgnore]
        public int AircraftAltitude
        {
            set
            {
                aircraftAltitude = value;
                if (Options[2].Model is ApproachHoldSelection)
                {
                    var current = (ApproachHoldSelection)Options[2].Model;
                    current.AircraftAltitude = aircraftAltitude;
                }
            }
        }

        public override void UpdateMessageOptions()
        {
            // Non-satellite airports get the waypoint hold. The type option is replaced and its
            // choice set to 1, and slot 2 is replaced with the library waypoint option.
            if (Callsign.AirportType !=
                AirportType.Satellite)
            {
                // We are using waypoint holding instead of present position.
                Options[0] = AtcOptionsLibrary.ApproachHoldTypeOption2;
                Options[0].Selected = 1;

                Options[2] = AtcOptionsLibrary.ApproachHoldWaypointOption;
            }
            else
            {
                // Satellite airports swap only the type option, and slot 2 stays as built.
                Options[0] = AtcOptionsLibrary.ApproachHoldTypeOption;
            }
        }

        public override void Sending()
        {
            base.Sending();

            // Slot 2 may be null or hold another model, and the check below skips the copy-back in
            // both cases.
            MessageOption approachHoldMessageOption = Options[2];

            if (approachHoldMessageOption != null &&
                approachHoldMessageOption.Model is ApproachHoldSelection)
            {
                var current = (ApproachHoldSelection)approachHoldMessageOption.Model;
                // Each assignment goes through a setter that writes the same value into the model
                // again and updates the field UpdateFlightStrip reads. Direction is not copied
                // here, so its field keeps the value last set.
                WaypointName = current.Name;
                WaypointICAO = current.Qualifier1;
                WaypointLocation = current.Location;
                WaypointType = current.Qualifier2;
                Heading = current.Heading;
                AircraftAltitude = current.AircraftAltitude;
            }
        }

        internal override void UpdateFlightStrip(ATCFlightStrip flightStrip)
        {
            if (flightStrip == null)
            {
                return;
            }

            // Marks the strip as holding and copies the stored waypoint, heading and altitude
            // fields onto it.
            flightStrip.Holding = true;
            flightStrip.HoldLocation = waypointLocation;
            flightStrip.HoldLocationName = waypointName;
            flightStrip.HoldLocationQualifier1 = waypointIcao;
            flightStrip.HoldLocationQualifier2 = waypointType;
            flightStrip.Heading = heading;
            flightStrip.HoldAltitudeLevel = aircraftAltitude;
            // Slots 3, 4 and 5 contribute their raw Selected values as leg length, leg time and
            // second leg length.
            flightStrip.HoldLegLength = Options[3].Selected;
            flightStrip.HoldLegTime = Options[4].Selected;
            flightStrip.HoldSecondLegLength = Options[5].Selected;
        }
    }
}
