/*
 * Disconnection reasons serialized by implicit value, from TooManyUsers = 0 through ServerRules =
 * 3, so member order is part of the wire format.
 */
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [ProtoContract]
    public enum DisconnectionReason
    {
        [ProtoEnum]
        TooManyUsers,
        [ProtoEnum]
        UserAlreadyConnected,
        [ProtoEnum]
        FrequencyAlreadyInUse,
        [ProtoEnum]
        ServerRules,
    }
}
