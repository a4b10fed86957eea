/*
 * Runway end identifier light options; None is 0, the default value.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
    [ProtoContract]
    public enum RunwayEndIdentifierLightType
    {
        [ProtoEnum]
        None = 0,
        [ProtoEnum]
        OmniDirectional = 1,
        [ProtoEnum]
        UniDirectional = 2,
    }
}
