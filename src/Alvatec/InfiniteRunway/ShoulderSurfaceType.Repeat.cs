/*
 * Runway shoulder surfaces, with NoSurface as the zero default.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
    [ProtoContract]
    public enum ShoulderSurfaceType
    {
        [ProtoEnum]
        NoSurface = 0,
        [ProtoEnum]
        Asphalt = 1,
        [ProtoEnum]
        Concrete = 2,
    }
}
