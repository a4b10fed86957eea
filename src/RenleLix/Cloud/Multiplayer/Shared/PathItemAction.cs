using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    /// <summary>
    /// Serialized as None=0, Hold=1 and Taxi=2.
    /// </summary>
    [ProtoContract]
    public enum PathItemAction 
    {
        [ProtoEnum]
        None,
        [ProtoEnum]
        Hold,
        [ProtoEnum]
        Taxi,
    }
}
