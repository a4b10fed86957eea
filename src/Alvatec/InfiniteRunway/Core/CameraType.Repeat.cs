/*
 * Camera modes, serialized by name. OnboardCameras is 0 and the default.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Core
{
    [DataContract]
    public enum CameraType
    {
        [EnumMember]
        OnboardCameras,
        [EnumMember]
        VirtualCockpit,
    }
}
