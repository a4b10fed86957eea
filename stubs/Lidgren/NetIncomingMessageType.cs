// Stands in for Lidgren.Network's NetIncomingMessageType (the members callers use).
namespace Lidgren.Network
{
    public enum NetIncomingMessageType
    {
        Error,
        StatusChanged,
        Data,
        DebugMessage,
        VerboseDebugMessage,
        WarningMessage,
        ErrorMessage
    }
}
