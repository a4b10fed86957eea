using System.Linq;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    /// <summary>Simple states sent from the server to the 3D client.</summary>
    [DataContract]
    public enum SystemState
    {
        /// <summary>
        /// Values are explicit, so reordering members leaves their numbers unchanged.
        /// </summary>
        [EnumMember]
        OK = 0,
        [EnumMember]
        Maintenance = 1,
        [EnumMember]
        Error = 2
    }
}
