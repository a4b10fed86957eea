/*
 * A MessageEntriesListBox whose AddMessages first adds one ControllerMessageEntry, marked
 * ChatSource.To, for each reply that World.GetPossibleReplies returns for CurrentEntity.
 */
namespace Alvatec.InfiniteRunway
{
    using Core;
    using Alvatec.Framework;
    using Alvatec.InfiniteRunway.ATC;
    public class ControllerMessageEntriesListBox : MessageEntriesListBox
    {
        private FlightProgressStrip flightProgressStrip;

        public override WorldEntity CurrentEntity
        {
            set
            {
            }
        }

        public FlightProgressStrip FlightProgressStrip
        {
            set
            {
            }
        }
        public override void Dispose()
        {

        }

        protected override void AddMessages()
        {
            var replies = World.GetPossibleReplies(CurrentEntity);
            foreach (var reply in replies)
            {
                entriesList.AddControl(new ControllerMessageEntry(reply, ChatSource.To));
            }
            // The base runs after the loop, so its entries are added after the replies. With no
            // possible replies, only the base entries are added.
            base.AddMessages();
        }
    }
}
