/*
 * Update request carrying a new callsign and a nullable show-username flag.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
    public class UserUpdateRequest
    {
        [DataMember(Name = "callsign")]
        public string Callsign { get; set; }

        public bool? ShowUsernameInGame { get; set; }
    }

    
}
