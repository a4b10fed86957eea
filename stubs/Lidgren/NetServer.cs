// Stands in for Lidgren.Network's NetServer: a peer that also accepts incoming connects.
namespace Lidgren.Network
{
    public class NetServer : NetPeer
    {
        public NetServer(NetPeerConfiguration config) : base(config)
        {
            AcceptsIncoming = true;
        }
    }
}
