using ProtoBuf;

namespace Alvatec.Framework
{
    /// <summary>
    /// U, V and Face have no ProtoMember, so a deserialized tile holds zero in them until the
    /// caller sets them.
    /// </summary>
    [ProtoContract]
    public struct VectorTile
    {
        [ProtoMember(1)]
        public VectorLayer[] Layers;

        [ProtoIgnore]
        public double U;
        [ProtoIgnore]
        public double V;
        [ProtoIgnore]
        public int Face;

        // UInt16 multiplier of 1/100th of meters requieres a byte which can contain 255/100 meters. About 2.5m.
        // UInt16 multiplier of 1/1000th of meters requieres a UInt16 which can contain 65535/1000 meters. About 65m.
        // UInt16 multiplier of 1/4000th of meters requires a byte which can contain 255/200 meters. About 1.275m.
        // UInt16 multiplier of 1m requires a UInt16 which can contain meters up to 65535m
        [ProtoMember(2)]
        public int Multiplier;
    }
}
