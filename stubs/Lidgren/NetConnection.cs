// Stands in for Lidgren.Network's NetConnection: per-remote sequence numbers, acks, resends and ordering.
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Lidgren.Network
{
    public class NetConnection
    {
        class Pending
        {
            public byte[] Datagram;
            public double SentAt;
        }

        readonly Dictionary<byte, int> nextSend = new Dictionary<byte, int>();
        readonly Dictionary<byte, int> nextExpected = new Dictionary<byte, int>();
        readonly Dictionary<(byte, int), byte[]> held = new Dictionary<(byte, int), byte[]>();
        readonly Dictionary<(byte, int), Pending> unacked = new Dictionary<(byte, int), Pending>();
        readonly HashSet<int> seenUnordered = new HashSet<int>();

        internal readonly NetPeer Peer;
        internal readonly IPEndPoint EndPoint;
        internal NetConnectionStatus Status;
        internal double LastHeard;
        internal double LastSent;

        internal NetConnection(NetPeer peer, IPEndPoint endPoint)
        {
            Peer = peer;
            EndPoint = endPoint;
            LastHeard = peer.Now;
        }

        /// <summary>
        /// Datagram layout: type, lane, Int32 sequence, then the payload (or nothing, for an ack).
        /// </summary>
        static byte[] Datagram(byte type, byte lane, int sequence, byte[] payload)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(type);
            writer.Write(lane);
            writer.Write(sequence);
            writer.Write(payload);
            return stream.ToArray();
        }

        internal void SendData(byte lane, byte[] payload)
        {
            // Sequence numbers here are an Int32 per lane that never wraps; Lidgren's wrap around
            // within a fixed range.
            nextSend.TryGetValue(lane, out int sequence);
            nextSend[lane] = sequence + 1;
            var datagram = Datagram(NetPeer.DataType, lane, sequence, payload);
            if (lane >= (byte)NetDeliveryMethod.ReliableUnordered)
                unacked[(lane, sequence)] = new Pending { Datagram = datagram, SentAt = Peer.Now };
            Peer.Send(this, datagram);
        }

        internal void ReceiveData(byte lane, int sequence, byte[] payload)
        {
            // Reliable lanes ack every copy, so a lost ack is made good by the next resend.
            if (lane >= (byte)NetDeliveryMethod.ReliableUnordered)
                Peer.Send(this, Datagram(NetPeer.AckType, lane, sequence, new byte[0]));

            nextExpected.TryGetValue(lane, out int expected);
            if (lane >= (byte)NetDeliveryMethod.ReliableOrdered)
            {
                // Held until every earlier sequence number has been delivered.
                if (sequence < expected)
                    return;
                held[(lane, sequence)] = payload;
                while (held.Remove((lane, expected), out var next))
                {
                    Peer.Deliver(this, next);
                    expected++;
                }
                nextExpected[lane] = expected;
            }
            else if (lane == (byte)NetDeliveryMethod.Unreliable
                || (lane == (byte)NetDeliveryMethod.ReliableUnordered && seenUnordered.Add(sequence)))
            {
                Peer.Deliver(this, payload);
            }
            else if (lane != (byte)NetDeliveryMethod.ReliableUnordered && sequence >= expected)
            {
                // Sequenced: anything older than the newest delivered is dropped.
                nextExpected[lane] = sequence + 1;
                Peer.Deliver(this, payload);
            }
        }

        internal void ReceiveAck(byte lane, int sequence)
        {
            unacked.Remove((lane, sequence));
        }

        internal void Resend(double now)
        {
            foreach (var pending in unacked.Values)
            {
                // The resend delay is fixed at NetPeer.ResendSeconds in this stub; Lidgren derives
                // it from the measured round-trip time.
                if (now - pending.SentAt > NetPeer.ResendSeconds)
                {
                    pending.SentAt = now;
                    Peer.Send(this, pending.Datagram);
                }
            }
        }
    }
}
