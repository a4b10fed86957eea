using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    /// <summary>
    /// This class is used as the response from the API,
    /// whenever the client checks if a user is online
    /// via API
    /// </summary>
    [DataContract]
    public class UserActiveResponse
    {
        /// <summary>
        /// Check ErrorCode before trusting IsActive or AircraftInPosition.
        /// </summary>
        [DataMember(Name = "errorCode")]
        public ErrorCode ErrorCode { get; set; }

        [DataMember(Name = "isActive")]
        public bool IsActive { get; set; }

        /// <summary>
        /// Whether the user's aircraft position is available, separate from merely being online.
        /// </summary>
        [DataMember(Name = "aircraftInPosition")]
        public bool AircraftInPosition { get; set; }
    }
}
