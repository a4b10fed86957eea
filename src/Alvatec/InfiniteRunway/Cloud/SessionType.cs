using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    /// <summary>Visibility meta-type for a session</summary>
    [DataContract]
    public enum SessionType
    {
        /// <summary>Global Pool (Future)</summary>
        [EnumMember]
        GlobalPool = 0,
        /// <summary>IF-Only</summary>
        [EnumMember]
        Restricted = 1,
        /// <summary>Private (Users can only join if invited)</summary>
        [EnumMember]
        Private = 2,
        /// <summary>Test</summary>
        [EnumMember]
        Test = 3
    }
}
