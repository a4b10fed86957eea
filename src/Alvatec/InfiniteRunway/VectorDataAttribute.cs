using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Stored as a byte with implicit sequential values, so each member's number depends on its
    /// position; inserting or reordering members changes the serialized values of every member
    /// after it.
    /// </summary>
    public enum VectorDataAttribute : byte
    {
        [ProtoEnum] SurfaceType,
        [ProtoEnum] ShoulderSurfaceType,
        [ProtoEnum] TextureGrainOrientation,
        [ProtoEnum] LineType,

        /// <summary>
        ///  In FLTSIM savers, this corresponds to the reference field of the airport well known text
        /// </summary>
        [ProtoEnum] AirportId,
        [ProtoEnum] Width,

        /// <summary>
        /// Various usage including cod, label, pr value
        /// </summary>
        [ProtoEnum] Text,
        [ProtoEnum] StartOffset,
        [ProtoEnum] EndOffset,
        [ProtoEnum] LightCount,
        [ProtoEnum] Color,
        [ProtoEnum] Direction,
        [ProtoEnum] Bidirectional,
        [ProtoEnum] Scale,
        [ProtoEnum] FaceCamera,
        [ProtoEnum] BlinkPattern,
        [ProtoEnum] Glideslope,
        [ProtoEnum] Beacon,
        [ProtoEnum] RunwayId,
        /// <summary>
        /// Append new keys after this one to keep existing numbers stable.
        /// </summary>
        [ProtoEnum] AltitudeMeters,
    }
}
