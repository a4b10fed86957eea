/*
 * Sends the typed Message text instead of a chosen option; ToString places it after the receiver
 * name.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Free text message
    /// </summary>
    [ProtoContract]
    public class FreeTextMessage : ATCMessage
    {
        #region Constructors

        public FreeTextMessage()
        {
            // Message label
            this.Label = "Free Text";
        }

        #endregion

        #region Overridden Methods

        public override void Sending()
        {
            base.Sending();
        }

        public override string ToString(bool synthesizable)
        {
            // Message is inserted as written even when synthesizable output is requested; no
            // speech conversion is applied to it here.
            return string.Format("{0}, {1}", Receiver.ToString(synthesizable), Message);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the message
        /// </summary>
        [ProtoMember(1)]
        public string Message { get; set; }

        #endregion
    }
}
