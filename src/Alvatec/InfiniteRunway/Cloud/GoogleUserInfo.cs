/*
 * Internal data contracts that map a Google profile payload from camelCase JSON keys.
 * GoogleUserInfo holds scalar fields, a list of GoogleUserInfoEmail entries and a nested
 * GoogleUserInfoName.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud {
    [DataContract]
    internal class GoogleUserInfoEmail {
        [DataMember(Name ="value")]
        public string Email {get; set;}
    }

    [DataContract]
    internal class GoogleUserInfoName {
        [DataMember(Name = "familyName")]
        public string LastName { get; set; }

        [DataMember(Name = "givenName")]
        public string FirstName { get; set; }
    }

    [DataContract]
    internal class GoogleUserInfo {
        [DataMember(Name ="occupation")]
        public string Occupation;

        [DataMember(Name = "gender")]
        public string Gender;

        /// <summary>
        /// The emails key is a JSON array of objects, and the value key of each one is read into
        /// Email.
        /// </summary>
        [DataMember(Name = "emails")]
        public List<GoogleUserInfoEmail> Emails;

        /// <summary>
        /// displayName maps to Name, and the nested name object maps to NameInfo.
        /// </summary>
        [DataMember(Name = "displayName")]
        public string Name;

        [DataMember(Name = "name")]
        public GoogleUserInfoName NameInfo;


        [DataMember(Name = "aboutMe")]
        public string AboutMe;

        [DataMember(Name = "id")]
        public string ID;
    }
}
