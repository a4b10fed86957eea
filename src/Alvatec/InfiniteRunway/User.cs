/*
 * Account record serialized as a data contract, holding the login id, provider, status, roles and
 * an optional forum account. GetAuthProvider maps the prefix of a login id to a provider, and
 * HasRole checks the role list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Alvatec.InfiniteRunway;
using RenleLix.Cloud.Models.DataTransfer;

namespace Alvatec.InfiniteRunway
{
    [DataContract]
    public class User
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Callsign { get; set; }

        [DataMember]
        public string Username { get; set; }

        [DataMember]
        public string LoginId { get; set; }

        [DataMember]
        public AuthProvider Provider { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public DateTime Created { get; set; }

        [DataMember]
        public DateTime Updated { get; set; }

        [DataMember]
        public UserStatus Status { get; set; }

        /// <summary>
        /// Computed from LoginId on every read, so it is true for any non-null login id.
        /// </summary>
        [DataMember]
        public bool IsLinked => LoginId != null;

        [DataMember(Name = "discourseUser")]
        public DiscourseUser DiscourseUser { get; set; }


        public static AuthProvider GetAuthProvider(string loginId)
        {
            if (loginId == null)
            {
                return AuthProvider.None;
            }

            // Takes the text before the first colon, and an id without a colon is compared whole.
            // Example: "Apple:123" gives "Apple", which maps to SignInWithApple, while "google:1"
            // matches nothing because the comparisons are case-sensitive.
            string providerRaw = loginId.Split(':')[0];

            if (providerRaw == "Google")
            {
                return AuthProvider.GoogleServerToken;
            }

            if (providerRaw == "Apple")
            {
                return AuthProvider.SignInWithApple;
            }

            if (providerRaw == "Facebook")
            {
                return AuthProvider.FacebookServerToken;
            }

            return AuthProvider.None;
        }
        
        [DataMember]
        public List<Role> UserRoles { get; set; }

        /// <summary>
        /// Uses List.Contains, so UserRoles must be set before calling or a NullReferenceException
        /// is thrown.
        /// </summary>
        public bool HasRole(Role role)
        {
            return UserRoles.Contains(role);
        }
    }
}
