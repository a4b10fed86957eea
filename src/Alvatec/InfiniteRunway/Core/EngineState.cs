using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// Stopping is 4, after Unknown at 3. Serialization writes member names.
    /// </summary>
    [DataContract]
    public enum EngineState
    {
        [EnumMember]
        Stopped,
        [EnumMember]
        Starting,
        [EnumMember]
        Runnning,
        [EnumMember]
        Unknown,
        [EnumMember]
        Stopping,
        // The names the other engines use for the same states.
        Off = Stopped,
        Running = Runnning,
    }
}
