using System;
using System.Runtime.Serialization;

namespace Alvatec.PRIRETRO
{
    /// <summary>
    /// Information about the selected camera
    /// </summary>
    [DataContract]
    public class CameraInfo : APIResponse
    {
        /// <summary>
        /// "Name for the selected camera"
        /// </summary>
        [DataMember]
        public String Name { get; set; }

        /// <summary>
        /// "Type of the selected camera"
        /// </summary>
        [DataMember]
        public String Type { get; set; }

        /// <summary>
        /// "True if the selected camera is inside the airplane"
        /// </summary>
        [DataMember]
        public bool IsInside { get; internal set; }
    }
}
