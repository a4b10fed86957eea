/*
 * Enumerations for takeoff options and turn direction. TakeoffType and SequenceInfo are internal,
 * and only TurnDirection is marked for protobuf-net.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC {
    internal enum TakeoffType {
        Departing,
        Pattern
    }

    public enum TakeoffOptionIndex {
        Runway,
        TakeoffType,
        DepartureDirection,
        SequenceInfo
    }

    internal enum SequenceInfo {
        First,
        InSequence
    }

    [ProtoContract]
    public enum TurnDirection {
        [ProtoEnum]
        Left,
        [ProtoEnum]
        Right
    }
}
