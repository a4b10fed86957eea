// Stands in for Lidgren.Network's NetPeerConfiguration (the settings callers set).
namespace Lidgren.Network
{
    public class NetPeerConfiguration
    {
        public NetPeerConfiguration(string appIdentifier)
        {
            AppIdentifier = appIdentifier;
        }

        /// <summary>
        /// A connect whose identifier differs from the accepting peer's is ignored.
        /// </summary>
        public string AppIdentifier { get; private set; }

        /// <summary>
        /// Seconds without hearing from the other side (or without a connect response) before the
        /// connection is reported Disconnected.
        /// </summary>
        public float ConnectionTimeout { get; set; } = 25;

        /// <summary>
        /// Kept as set; messages are sent as one datagram each, so nothing is fragmented.
        /// </summary>
        public int MaximumTransmissionUnit { get; set; } = 1408;

        /// <summary>
        /// Local UDP port to bind; 0 lets the system choose.
        /// </summary>
        public int Port { get; set; }
    }
}
