/*
 * Event argument types for the networked ATC world: a received system broadcast or live statistics
 * packet, an ATC message with its emitter and receiver, and the frequency set before and after a
 * change.
 */
using System;
using Lidgren.Network;
using LZ4;
using System.Xml.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    public class SystemBroadcastMessageReceivedEventArgs : EventArgs
    {
        public SystemBroadcastMessage Packet { get; set; }
    }

    public class LiveStatisticsReceivedEventArgs : EventArgs
    {
        public LiveStatisticsResponse Packet { get; set; }
    }
    public class ATCMessageSentEventArgs : EventArgs
    {
        public MessageBase Message { get; set; }
        public WorldEntity Emitter { get; set; }
        public WorldEntity Receiver { get; set; }
    }

    public class CurrentFrequenciesChangedEventArgs : EventArgs
    {
        public FrequencyInfo[] PreviousFrequencies { get; set; }
        public FrequencyInfo[] NewFrequencies { get; set; }

    }
}
