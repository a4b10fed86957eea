/*
 * Base for the misc message menus. By default it offers the standard options, and subclasses can
 * append the four shared entries through AddATCSideMiscMessages.
 */
using System.Collections.Generic;
using ProtoBuf;


namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// These ProtoInclude tags fix how each subclass is identified on the wire; renumbering them
    /// breaks the reading of data written with the old tags.
    /// </summary>
    [ProtoInclude(80001, typeof(GroundMiscMessageRequest))]
    [ProtoInclude(80002, typeof(TowerMiscMessageRequest))]
    [ProtoInclude(80003, typeof(ApproachMiscMessageRequest))]
    [ProtoInclude(80004, typeof(AircraftMiscMessageRequest))]
    [ProtoContract()]
    public class MiscMessageRequest : ATCMessage
    {
        public MiscMessageRequest()
            : base()
        {
        }

        public override void UpdateMessageOptions()
        {
            UpdateDefaultMessageOptions();
        }

        /// <summary>
        /// Appends four fixed entries, each as display text then value, to the caller's list
        /// without clearing it.
        /// </summary>
        protected void AddATCSideMiscMessages(List<MessageOption> options)
        {
            options.Add(new MessageOption("My Answer is 42", "FORTYTWO"));
            options.Add(new MessageOption("I am speaking now.", "VOICER"));
            options.Add(new MessageOption("I am out of here.", "Cheers"));
            options.Add(new MessageOption("Tally Ho, Chaps!", "TALLYHO"));
        }
    }
}
