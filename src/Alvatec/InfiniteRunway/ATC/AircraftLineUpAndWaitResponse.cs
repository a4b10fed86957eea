/*
 * Models the pilot's readback of a tower line-up-and-wait instruction. It echoes the runway from
 * the first option of the parent TowerLineUpAndWaitRequest, giving "Line up and wait <runway>,
 * <callsign>", and IsAcknowledge marks it as an acknowledgement.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    [ProtoContract]
    public class AircraftLineUpAndWaitResponse : ATCMessage
    {
        public AircraftLineUpAndWaitResponse()
        {
            Label = "Reply";
               // 0 is the runway
               ParentMessages.Add(typeof(TowerLineUpAndWaitRequest));
        }

        public override string ToString(bool synth)
        {
            // 0 is the runway
            var parentMsg0 = ParentMessageOptions[0];
            

                return $"Line up and wait {parentMsg0.ToString(synth)}, {Emitter.ToString(synth)}";
            
        }

        public override bool IsAcknowledge
        {
            get
            {
                return true;
            }
        }
    }
}
