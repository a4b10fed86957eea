using System.ComponentModel.DataAnnotations;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Left or right turn, serialized by protobuf-net as 0 and 1.
    /// </summary>
    [ProtoContract]
    public enum TurnDirection
    {
        [ProtoEnum]
        Left = 0,
        [ProtoEnum]
        Right = 1
    }
}
