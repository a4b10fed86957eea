/*
 * A stand-by reply for controllers and aircraft with no options or parents; its wording depends on
 * who sends it.
 */
using System;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Received standby request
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
    public class StandByRequest : ATCMessage
    {
        #region Constructors

        public StandByRequest()
        {
            // Message label
            this.Label = "Stand by";
         }

        #endregion

        #region Methods

        public override string ToString(bool synth)
        {
            // Aircraft say 'Stand by, <emitter>'; controllers say '<receiver>, stand by'.
            if (Emitter.Type == ATCEntityType.Aircraft)
            {
                return string.Format("Stand by, {0}", Emitter.ToString(synth));
            }

            return string.Format("{0}, stand by", Receiver.ToString(synth));
        }

        public override string GetShortcutName()
        {
            // A fixed shortcut name, since there are no options to read one from.
            return "Stand by";
        }

        #endregion
    }
}
