/*
 * Tower-entity acknowledgement for protobuf-net whose SetState, for messages we send, trims the
 * option list before running the base state logic. If any REQUEST_NORMAL_TO option is present,
 * every REQUEST_LUAW option is removed, so the normal takeoff request and the LUAW request are not
 * offered together.
 */
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using Alvatec.RenleLix;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Response from Tower to Aircraft request for Takeoff
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    [ProtoContract()]
    public class AircraftTakeOffResponse : ATCMessage
    {
        public AircraftTakeOffResponse() : base()
        {

        }

        public override void SetState()
        {
            // Received messages keep their options untouched.
            if (IsFromUs)
            {
                // Example: options {REQUEST_NORMAL_TO, REQUEST_LUAW, ROGER} become
                // {REQUEST_NORMAL_TO, ROGER}.
                if (MessageOptions.Any(m => m.Id == MessageOptionId.REQUEST_NORMAL_TO))
                {
                    /* Remove LUAW Options */
                    MessageOption[] options = MessageOptions.Where(m => m.Id == MessageOptionId.REQUEST_LUAW).ToArray();

                    foreach (MessageOption m in options)
                    {
                        MessageOptions.Remove(m);
                    }
                    
                }
                else
                {
                    /* Remove Regular Options */
                    MessageOption[] options = MessageOptions.Where(m => m.Id == MessageOptionId.REQUEST_NORMAL_TO).ToArray();

                    foreach (MessageOption m in options)
                    {
                        MessageOptions.Remove(m);
                    }
                    
                }
            }

            /* Set State */
            base.SetState();
        }

        
        public override bool IsAcknowledge
        {
            get { return true; }
        }
    }
}
