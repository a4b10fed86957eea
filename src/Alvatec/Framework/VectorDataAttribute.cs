/*
 * Names attribute keys for vector data, stored in one byte and numbered 0 to 26 in order. The
 * members carry ProtoEnum, so their numbers are what gets stored.
 */
using ProtoBuf;

namespace Alvatec.Framework
{
    public enum VectorDataAttribute : byte
    {
        [ProtoEnum]
        SurfaceType,
        [ProtoEnum]
        ShoulderSurfaceType,
        [ProtoEnum]
        TextureGrainOrientation,
        [ProtoEnum]
        LineType,
        [ProtoEnum]
        Id,
        [ProtoEnum]
        Width,
        [ProtoEnum]
        Text,
        [ProtoEnum]
        StartOffset,
        [ProtoEnum]
        EndOffset,
        [ProtoEnum]
        LightCount,
        [ProtoEnum]
        Color,
        [ProtoEnum]
        Direction,
        [ProtoEnum]
        Bidirectional,
        [ProtoEnum]
        Scale,
        [ProtoEnum]
        FaceCamera,
        [ProtoEnum]
        BlinkPattern,
        [ProtoEnum]
        Glideslope,
        [ProtoEnum]
        Beacon,
        [ProtoEnum]
        RunwayId,
        [ProtoEnum]
        AltitudeMeters,
        [ProtoEnum]
        Name,
        /// <summary>
        /// IconType and VectorType here are only key numbers (21 and 22), not the enums of the same
        /// names.
        /// </summary>
        [ProtoEnum]
        IconType,
        [ProtoEnum]
        VectorType,
        [ProtoEnum]
        IsTopLevel,
        [ProtoEnum]
        AirspaceClass,
        [ProtoEnum]
        AirspaceId,
        /// <summary>
        /// TimeOffset is 26. New keys belong after it so existing numbers, and data written with
        /// them, keep their meaning, and the byte base allows up to 255.
        /// </summary>
        [ProtoEnum]
        TimeOffset
    }
}
