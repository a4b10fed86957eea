/*
 * A 'Wilco' acknowledgement for controllers and aircraft, listed as a reply to runway exit and
 * field-in-sight requests and marked as an acknowledge message.
 */
using System;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Received wilco request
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
    public class WilcoRequest : ATCMessage
    {
        #region Constructors

        public WilcoRequest()
        {
            // Message label
            this.Label = "Wilco";

            // Parent message
            this.ParentMessages.Add(typeof(TowerExitRunwayRequest));
            this.ParentMessages.Add(typeof(ApproachReportFieldInSightRequest));
        }

        #endregion

        #region Properties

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
            string option = "Wilco";

            // Aircraft send 'Wilco, <emitter>' and controllers send '<receiver>, Wilco', with the
            // format indices swapped as in the roger message.
            if (Emitter.Type == ATCEntityType.Aircraft)
            {
                return string.Format("{1}, {0}", Emitter.ToString(synth), option);
            }

            return string.Format("{0}, {1}", Receiver.ToString(synth), option);
        }
        #endregion
    }
}
