/*
 * A one-word 'Roger' acknowledgement that any facility or an aircraft can send. It is listed as a
 * reply to position reports, radar vector responses, go-around responses and takeoff sequencing
 * requests.
 */
using System;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Received roger request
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
    public class RogerRequest : ATCMessage
    {
        #region Constructors

        public RogerRequest()
        {
            // Message label
            this.Label = "Roger";

            // Parent messages
            this.ParentMessages.Add(typeof(AircraftPositionReportRequest));
            this.ParentMessages.Add(typeof(ApproachRadarVectorsResponse));
            this.ParentMessages.Add(typeof(TowerGoAroundResponse));
            this.ParentMessages.Add(typeof(TowerTakeOffSequencingRequest));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets whether this is an acknowledge type message
        /// </summary>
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
            string option = "Roger";

            // Aircraft put the word first and their own callsign after it ('Roger, <emitter>'),
            // while controllers address the receiver first ('<receiver>, Roger'). The format
            // string swaps indices rather than arguments to get this order.
            if (Emitter.Type == ATCEntityType.Aircraft)
            {
                return string.Format("{1}, {0}", Emitter.ToString(synth), option);
            }

            return string.Format("{0}, {1}", Receiver.ToString(synth), option);
        }

        #endregion
    }
}
