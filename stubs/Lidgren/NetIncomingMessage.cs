// Stands in for Lidgren.Network's NetIncomingMessage: a received payload or status report and a read position.
using System.IO;

namespace Lidgren.Network
{
    public class NetIncomingMessage
    {
        internal NetIncomingMessage(NetIncomingMessageType messageType, byte[] data, NetConnection senderConnection)
        {
            MessageType = messageType;
            Data = data;
            SenderConnection = senderConnection;
        }

        public NetIncomingMessageType MessageType { get; private set; }

        public byte[] Data { get; private set; }

        public int LengthBytes { get { return Data.Length; } }

        public int PositionInBytes { get; private set; }

        public NetConnection SenderConnection { get; private set; }

        public byte ReadByte()
        {
            return Data[PositionInBytes++];
        }

        /// <summary>
        /// Reads a string written by BinaryWriter (7-bit encoded length, then UTF-8).
        /// </summary>
        public string ReadString()
        {
            var stream = new MemoryStream(Data, PositionInBytes, LengthBytes - PositionInBytes);
            var text = new BinaryReader(stream).ReadString();
            PositionInBytes += (int)stream.Position;
            return text;
        }
    }
}
