/*
 * Give-way request for ground with Controller visibility. UpdateMessageOptions removes library
 * give-way entries from Options according to the airport's movement side.
 */
using Alvatec.Common;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Ground Message Request for Give way to other aircraft
    /// </summary>
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Ground)]
    public class GroundGiveWayRequest: ATCMessage
    {
        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Controller; }
        }

        public override void UpdateMessageOptions()
        {
            switch (Airport.MovementsLeftOrRight)
            {
                // Left and Right remove the same pair, entry 0 and the first sub-option of entry
                // 1, so both keep entry 1 itself.
                case ATCAircraftDirections.Left:
                    Options.Remove(AtcOptionsLibrary.GroundGiveWayOptions[0]);
                    Options.Remove(AtcOptionsLibrary.GroundGiveWayOptions[1].
                                       SubOptions[0]);
                    break;
                case ATCAircraftDirections.Right:
                    Options.Remove(AtcOptionsLibrary.GroundGiveWayOptions[0]);
                    Options.Remove(AtcOptionsLibrary.GroundGiveWayOptions[1].
                                       SubOptions[0]);
                    break;
                // With no side set, both top-level entries go, which leaves neither give-way
                // choice.
                default:
                    Options.Remove(AtcOptionsLibrary.GroundGiveWayOptions[0]);
                    Options.Remove(AtcOptionsLibrary.GroundGiveWayOptions[1]);
                    break;
            }
        }
    }
}
