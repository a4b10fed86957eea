/*
 * Defines the protobuf-serializable "Unable" reply, which can answer approach vectoring, approach
 * speed or runway change requests, as the constructor registers them as parent messages.
 * UpdateMessageOptions offers a single Confirm option, IsAcknowledge always reports true, and
 * ToString words the text differently depending on whether an aircraft or a controller sent it.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Received unable request
    /// </summary>
    [MessageMetadata(new ATCEntityType[] {
        ATCEntityType.Approach,
        ATCEntityType.Center,
        ATCEntityType.Departure,
        ATCEntityType.Ground,
        ATCEntityType.Tower,
        ATCEntityType.Aircraft
    })]
    [ProtoContract]
    public class UnableRequest : ATCMessage
    {
        #region Constructors

        public UnableRequest()
        {
            // Message label
            this.Label = "Unable";

            // Parent message
            ParentMessages.Add(typeof(ApproachVectoringRequest));
            ParentMessages.Add(typeof(ApproachSpeedRequest));
            ParentMessages.Add(typeof(AircraftRunwayChangeRequest));
        }

        #endregion

        #region Methods

        // A single confirm option, added before anything the base adds.
        public override void UpdateMessageOptions()
        {
            // Add message options
            var options = new List<MessageOption>()
            {
                new MessageOption() { Label = "Confirm" }
            };

            this.MessageOptions.AddRange(options);

            base.UpdateMessageOptions();
        }

        #endregion

        #region Properties

        // Marked as an acknowledgement, like Roger and Wilco, even though it declines.
        public override bool IsAcknowledge
        {
            get
            {
                return true;
            }
        }
                
        #endregion
        
        #region Methods

        public override string ToString(bool synth)
        {
            // The word order depends on the sender: an aircraft puts "Unable" first and then
            // identifies itself, as "Unable, <emitter>", while a controller puts the receiver
            // first, as "<receiver>, unable".
            if (Emitter.Type == ATCEntityType.Aircraft)
            {
                return string.Format("Unable, {0}", Emitter.ToString(synth));
            }

            return string.Format("{0}, unable", Receiver.ToString(synth));
        }


        #endregion
    }
}
