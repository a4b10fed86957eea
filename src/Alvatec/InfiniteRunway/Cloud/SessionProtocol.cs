using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    /// <summary>Protocol used for a multiplayer session</summary>
    [DataContract]
    public enum SessionProtocol
    {
        /// <summary>Session runs on TCP</summary>
        [EnumMember]
        TCP = 0,
        /// <summary>Session runs on UDP</summary>
        [EnumMember]
        UDP = 1
    }
}
