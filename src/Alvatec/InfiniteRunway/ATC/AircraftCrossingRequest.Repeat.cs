/*
 * Builds the crossing request with Controller visibility and trims its options to suit the
 * airport's movement side. UpdateMessageOptions reads Airport.MovementsLeftOrRight and removes the
 * library crossing entries that do not apply from Options. The option list should therefore
 * already hold those library entries when it runs.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Alvatec.Common;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Ground Message Request for Crossing other aircraft
    /// </summary>
    [ProtoContract]
    [DataContract]
    [MessageMetadata(ATCEntityType.Ground, ATCEntityType.Tower)]
    public class AircraftCrossingRequest: ATCMessage
    {
        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Controller; }
        }

        public override void UpdateMessageOptions()
        {
            switch (Airport.MovementsLeftOrRight)
            {
                // Left keeps crossing entry 0, and entry 1 and its first sub-option are removed.
                case ATCAircraftDirections.Left:
                    Options.Remove(
                        AtcOptionsLibrary.AircraftCrossingOptions[1]);
                    Options.Remove(
                        AtcOptionsLibrary.AircraftCrossingOptions[1].SubOptions[
                            0]);
                    break;
                // Right is the mirror case: entry 0 and its first sub-option go, and entry 1
                // stays.
                case ATCAircraftDirections.Right:
                    Options.Remove(
                        AtcOptionsLibrary.AircraftCrossingOptions[0]);
                    Options.Remove(
                        AtcOptionsLibrary.AircraftCrossingOptions[0].SubOptions[
                            0]);
                    break;
                // With no side set, both top-level crossing entries are removed.
                default:
                    Options.Remove(
                        AtcOptionsLibrary.AircraftCrossingOptions[0]);
                    Options.Remove(
                        AtcOptionsLibrary.AircraftCrossingOptions[1]);
                    break;
            }
        }
    }
}
