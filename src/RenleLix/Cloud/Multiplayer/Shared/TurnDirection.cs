/*
 * Turn directions, serialized by protobuf-net as Left = 0 and Right = 1.
 */
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [ProtoContract]
    public enum TurnDirection
    {
        [ProtoEnum]
        Left,
        [ProtoEnum]
        Right,
    }
}
