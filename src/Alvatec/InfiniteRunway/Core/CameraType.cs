using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>The current camera type</summary>
    [DataContract]
    public enum CameraType
    {
        /// <summary>The camera resides inside the model and shows controls, etc.</summary>
        [EnumMember]
        VirtualCockpit = 1,

        /// <summary>The camera may reside outside the model and perform various angles/zooms/etc.</summary>
        [EnumMember]
        OnboardCameras = 0
    }
}
