/*
 * Session modes that protobuf-net stores as values 0 to 4; SinglePlayer is 0.
 */
namespace Alvatec.InfiniteRunway {
    using ProtoBuf;

    [ProtoContract]
    public enum PlayMode {
        [ProtoEnum]
        SinglePlayer,
        [ProtoEnum]
        Multiplayer,
        [ProtoEnum]
        ATC,
        [ProtoEnum]
        Replay,
        [ProtoEnum]
        Intro
    }
}
