// Stands in for Lidgren.Network's NetClient: a peer that connects out.
namespace Lidgren.Network
{
    public class NetClient : NetPeer
    {
        public NetClient(NetPeerConfiguration config) : base(config)
        {
        }
    }
}
