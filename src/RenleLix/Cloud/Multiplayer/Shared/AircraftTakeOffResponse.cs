/*
 * Renders the aircraft's readback of a takeoff clearance in answer to TowerTakeOffResponse,
 * echoing the parent's first option. It also clears the pending-clearance flag that
 * AircraftTakeOffRequest set.
 */
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [MessageMetadata(ATCEntityType.Tower)]
    [ProtoContract]
    public class AircraftTakeOffResponse : ATCMessage
    {
        public AircraftTakeOffResponse()
        {
            Label = "Cleared for Takeoff";
            ParentMessages.Add(typeof(TowerTakeOffResponse));
        }

        public override string ToString(bool synth)
        {
            var prnt0 = ParentMessageOptions[0];
            return $"Cleared for takeoff, {prnt0.ToString(synth)}, {Emitter.ToString(synth)}";
        }

        public override void SetState()
        {
            // Base state is applied before the flag is reset to "0".
            base.SetState();
            State[EntityState.PendingTakeoffClearance] = "0";
        }

        public override bool IsAcknowledge => true;
    }
}
