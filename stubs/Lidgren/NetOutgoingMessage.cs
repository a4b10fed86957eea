// Stands in for Lidgren.Network's NetOutgoingMessage: bytes written for one send.
using System.IO;

namespace Lidgren.Network
{
    public class NetOutgoingMessage
    {
        internal readonly MemoryStream Buffer = new MemoryStream();

        public void Write(byte[] source)
        {
            Buffer.Write(source, 0, source.Length);
        }
    }
}
