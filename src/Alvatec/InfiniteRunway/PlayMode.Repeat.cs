using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
    /// <summary>Current PlayMode</summary>
    /// <remarks>Values other than SinglePlayer are temporary</remarks>
    [ProtoContract]
    public enum PlayMode
    {
        /// <summary>SinglePlayer mode</summary>
        [ProtoEnum] SinglePlayer,
        /// <summary>Multiplayer/ATC-less mode</summary>
        [ProtoEnum] Multiplayer,
        /// <summary>ATC mode</summary>
        [ProtoEnum] ATC,
        /// <summary>Replay mode</summary>
        [ProtoEnum] Replay,
        /// <summary>Temporary mode used when running the intro video</summary>
        [ProtoEnum] Intro,
    }
}
