/*
 * A Grid that shows ATC messaging and reacts to world events. An incoming data message whose first
 * data byte is 138 or 131 gets an automatic ATCClearToMessage built from its data and sender. That
 * reply carries the current ATC runway for 138 or the current takeoff runway for 131, and
 * ATCManager sends it. Received messages, sent messages and frequency changes all end by calling
 * UpdateList.
 */
namespace Alvatec.InfiniteRunway
{
    using System;
    using Alvatec.InfiniteRunway.ATC;
    using Alvatec.InfiniteRunway.Core;
    using Alvatec.Framework;
    public class ATCMessagingControl : Grid
    {
        private MessageEntriesListBox messageListbox;
        private FlowLayoutControl replyListLayoutControl;
        private MessageLogListBox allMessagesListBox;
        private MessageLogListBox selfMessagesListBox;
        private Grid responseListContainer;
        private Grid mainContainerGrid;
        private TextBlock airportInfoTextBlock;
        private TextBlock atcStateTextBlock;
        private TextBlock runwayStateTextBlock;
        private TextBlock frequencyInfoTextBlock;
        private TextBlock metarTextBlock;
        private ATCMessagingItemButton bnx;
        private bool lastGroundState;
        public ATCMessagingItemButton FirstReplyButton
        {
            set
            {
            }
        }
        public ATCMessagingControl()
        {
        }
        private void ATCManager_FlightEnding(object sender, System.EventArgs e)
        {

        }
        private void AllMessagesListBox_FingerDoubleTap(object sender, TouchActionEventArgs e)
        {

        }
        private void MessageListbox_MessageListUpdated(object sender, MessageListUpdatedEventArgs e)
        {
        }
        private void QuickReplyControl_Clicked(object sender, EventArgs e)
        {

        }
        private void Control_Clicked(object sender, EventArgs e)
        {

        }
        public override void Dispose()
        {
            base.Dispose();
        }
        private void World_MessageReceived(object sender, ATC.ATCMessageReceivedEventArgs e)
        {
            // Only ATCDataMessage instances are inspected. Any other message type goes straight to
            // UpdateList.
            if (e.Message is ATCDataMessage datamsg)
            {
                // Data[0] is read without a length check, so a data message must carry at least
                // one byte. Value 138 selects World.CurrentAtcRunway, 131 selects
                // World.CurrentAtcTakeoffRunway, and any other first byte sends no reply.
                if (datamsg.Data[0] == 138)
                {
                    var reply = new ATCClearToMessage(datamsg.Data, datamsg.Sender);
                    reply.ClearedTo = World.CurrentAtcRunway;
                    ATCManager.SendATCMessage(reply);
                }
                else if (datamsg.Data[0] == 131)
                {
                    var reply = new ATCClearToMessage(datamsg.Data, datamsg.Sender);
                    reply.ClearedTo = World.CurrentAtcTakeoffRunway;
                    ATCManager.SendATCMessage(reply);
                }
            }
            // This runs for every received message, whether or not a reply was sent.
            UpdateList();
        }
        private void World_MessageSent(object sender, ATC.ATCMessageReceivedEventArgs e)
        {
            UpdateList();
        }
        private void World_CurrentFrequenciesChanged(object sender, ATC.CurrentFrequenciesChangedEventArgs e)
        {
            // The label gets fixed guidance text, not the new frequencies carried by the event.
            frequencyInfoTextBlock.Text = "Use the frequencies page to change frequencies";

            UpdateList();
        }

        public override void Update(float p)
        {
            base.Update(p);
        }
        private void UpdateTopSection()
        {

        }
        private void ProcessMessage(MessageBase message)
        {


        }
        internal void UpdateList()
        {

        }
    }
}
