using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    /// <summary>
    /// Serialized as None=0 and Hold=1.
    /// </summary>
    [ProtoContract]
    public enum PathItemAction 
    {
        [ProtoEnum]
        None,
        [ProtoEnum]
        Hold,
    }
}
