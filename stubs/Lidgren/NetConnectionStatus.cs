// Stands in for Lidgren.Network's NetConnectionStatus; sent as the first byte of a StatusChanged message.
namespace Lidgren.Network
{
    public enum NetConnectionStatus : byte
    {
        InitiatedConnect,
        Connected,
        Disconnected
    }
}
