/*
 * Receives Lidgren network messages, turns their payloads into packets, and raises MessageReceived
 * once for each packet; it also sends and disconnects through a NetClient. ProcessMessage copies
 * connection-approval and data payloads into pooled memory streams. DeserializeAndDispatch hands
 * each stream to SessionMessageManager and fires the event for every packet, with the sender
 * connection attached. Debug, warning, error and unknown messages are only written to UXDebug. The
 * stream pools are declared in RUDPClientBase.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using Alvatec.InfiniteRunway.ATC;
using Lidgren.Network;
using System.Threading;

namespace Alvatec.InfiniteRunway
{
    public class RUDPClient : RUDPClientBase
    {
        private ManualResetEvent connectionCompletedEvent;
        private NetClient client;
        private NetConnection server;
        private SynchronizationContext synchronizationContext;
        private bool enableRecording;
        private Dictionary<NetConnection, RUDPClient> clients;
        private readonly int MaxBufferSize;
        private static int totalActiveRUDPClients;

        public bool EnableRecording { set { enableRecording = value; } }

        public RUDPClient()
        {
        }

        /// <summary>
        /// The object argument is cast to NetIncomingMessage, so any other type throws
        /// InvalidCastException.
        /// </summary>
        protected void InternalMessageReceived(object data)
        {
            var args = (NetIncomingMessage) data;

            ProcessMessage(args);
        }

        public event EventHandler<RUDPMessageReceivedEventArgs> MessageReceived;

        private void ProcessMessage(NetIncomingMessage msg)
        {
            switch (msg.MessageType)
            {
                case NetIncomingMessageType.ConnectionApproval:
                    var stream = memoryStreamPool2.Take();

                    // The payload starts with an Int32 byte count. It is rejected when negative or
                    // larger than the whole message, so a count of 10 in a 20-byte message passes.
                    var length = msg.ReadInt32();

                    if (length < 0 || length > msg.LengthBytes)
                    {
                        UXDebug.Log($"{msg.ReceiveTime:F}: Invalid connection approval length {length}");
                        memoryStreamPool1.Add(stream);
                        break;
                    }

                    stream.SetLength (0);
                    // PeekData returns the message's buffer, so the copy starts at offset 0, where
                    // the 4-byte count itself sits.
                    stream.Write(msg.PeekData(), 0, length);

                    DeserializeAndDispatch(msg, stream, length);

                    memoryStreamPool1.Add(stream);
                    break;

                case NetIncomingMessageType.Data:
                    // Things that require a stream.
                    // Let's grab a memory stream lazily.
                    stream = null;

                    // One Data message can carry several length-prefixed payloads back to back,
                    // and the loop reads them until the read position, counted in bits, reaches
                    // the end.
                    while (msg.Position < msg.LengthBits)
                    {
                        if (stream == null)
                        {
                            stream = memoryStreamPool2.Take();
                        }

                        // For ease of use and minimal interference, prepend length.
                        length = msg.ReadInt32();

                        // Remaining bytes are (LengthBits - Position) / 8: with 160 bits and
                        // Position at 32 after the count, up to 16 bytes are accepted. An invalid
                        // count ends the loop and drops every payload still left in the message.
                        if (length < 0 || length > (msg.LengthBits - msg.Position) / 8)
                        {
                            UXDebug.Log($"{msg.ReceiveTime:F}: Invalid data length {length}");
                            break;
                        }

                        if (length + 5 > MaxBufferSize)
                        {
                            System.Diagnostics.Debugger.Break();
                        }

                        // The reused stream is cleared, then gets a leading type byte followed by
                        // the payload, so it holds length + 1 bytes.
                        stream.SetLength(0);
                        stream.WriteByte((byte) NetIncomingMessageType.Data);
                        stream.Write(msg.ReadBytes(length), 0, length);

                        DeserializeAndDispatch(msg, stream, length);
                    } // end while

                    memoryStreamPool1.Add(stream);
                    break;

                case NetIncomingMessageType.DebugMessage:
                    UXDebug.Log($"{msg.ReceiveTime:F}: DEBUG: {msg.ReadString()}");
                    break;

                case NetIncomingMessageType.ErrorMessage:
                    UXDebug.Log($"{msg.ReceiveTime:F}: ERROR: {msg.ReadString()}");
                    break;

                case NetIncomingMessageType.WarningMessage:
                    UXDebug.Log($"{msg.ReceiveTime:F}: WARNING: {msg.ReadString()}");
                    break;

                case NetIncomingMessageType.VerboseDebugMessage:
                    UXDebug.Log($"{msg.ReceiveTime:F}: VERBOSE DEBUG: {msg.ReadString()}");
                    break;

                default:
                    UXDebug.Log($"{msg.ReceiveTime:F}: Unknown message type {msg.MessageType}: {msg.ReadString()}");
                    break;
            } // end switch msg.MessageType
        }

        private void DeserializeAndDispatch(NetIncomingMessage msg, MemoryStream stream, int length)
        {
            // A null result is logged and no event fires; otherwise each packet gets its own event
            // args carrying the sender connection.
            List<PacketBase> packets = SessionMessageManager.Deserialise(stream);

            if (packets != null)
            {
                foreach (PacketBase packet in packets)
                {
                    RUDPMessageReceivedEventArgs mrArgs = new RUDPMessageReceivedEventArgs(packet);

                    mrArgs.Connection = msg.SenderConnection;

                    if (MessageReceived != null)
                    {
                        MessageReceived(this, mrArgs);
                    }
                }
            }
            else
            {
                UXDebug.Log("Null packet or MessageReceived is null?");
            } // end if packet != null
        }

        /// <summary>
        /// The message is always created and filled, but it is handed to SendMessage only while the
        /// peer status is Running.
        /// </summary>
        internal override void Send(byte[] data, NetDeliveryMethod deliveryMethod = NetDeliveryMethod.ReliableOrdered, int sequenceChannel = 0)
        {
            var msg = client.CreateMessage();

            msg.Write(data);

            if (client.Status == NetPeerStatus.Running)
            {
                client.SendMessage(msg, deliveryMethod, sequenceChannel);
            }
        }

        internal override void Disconnect()
        {
            // The static counter drops on every call. With a server connection set, only that
            // connection is closed; otherwise the client disconnects and its peer is shut down.
            totalActiveRUDPClients--;

            if (server != null)
            {
                server.Disconnect("Bye");
            }
            else
            {
                client.Disconnect("Bye");
                client.Shutdown("Bye");
            }
        }
    }
}
