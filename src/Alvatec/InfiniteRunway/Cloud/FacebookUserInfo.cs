/*
 * Internal data contract that maps a Facebook profile onto public fields. Each DataMember Name
 * gives the snake_case JSON key, such as first_name, so the C# field names can differ from the
 * wire names.
 */
using System;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud {
    /// <summary>
    /// Facebook login information
    /// </summary>
    [DataContract]
    internal class FacebookUserInfo {
        /// <summary>
        /// These are public fields, not properties, and DataContract serialization reads and writes
        /// them directly.
        /// </summary>
        [DataMember(Name = "id")]
        public string ID;

        [DataMember(Name = "bio")]
        public string Bio;

        [DataMember(Name = "email")]
        public string Email;

        [DataMember(Name = "first_name")]
        public string FirstName;

        [DataMember(Name = "gender")]
        public string Gender;

        [DataMember(Name = "last_name")]
        public string LastName;

        [DataMember(Name = "link")]
        public string Link;

        [DataMember(Name = "locale")]
        public string Locale;

        [DataMember(Name = "name")]
        public string Name;

        [DataMember(Name = "timezone")]
        public string TimeZone;
    }
}
