/*
 * Keeps the auth providers and the current user, defines the protobuf-serialized AuthData record
 * for stored credentials, and raises events that report authentication and user-creation outcomes
 * to subscribers. Completion events carry plain EventArgs. Failure events wrap the current user
 * and the given ResponseMessage status in AuthenticationEventArgs, so CurrentUser must be assigned
 * before a failure is raised if listeners need the user.
 */
using System;
using Alvatec.Framework;
using RenleLix.DataTypes;
using Microsoft.Xna.Framework;
using ProtoBuf;
using Alvatec.InfiniteRunway.Cloud;

namespace Alvatec.InfiniteRunway
{
    public class AuthManager
    {
        private AuthProviders authProviders;
        public AuthProviders AuthProviders
        {
            set { authProviders = value; }
        }

        /// <summary>
        /// Read only when a failure event is raised: its value at that moment goes into the
        /// AuthenticationEventArgs, and it is null if CurrentUser was never set.
        /// </summary>
        private UserInfo currentUser;
        public UserInfo CurrentUser
        {
            set { currentUser = value; }
        }

        private const string TokenFilename = "Auth.pbf";

        public AuthManager()
        {

        }

        public void Logout()
        {

        }

        public void SaveAuthentication()
        {
       
        }

        public void LoadAuthentication()
        {
            
        }

        /// <summary>
        /// ProtoMember tags 1 to 6 fix the serialized layout; renumbering or reusing a tag would
        /// make previously saved AuthData load into the wrong properties or drop values.
        /// </summary>
        [ProtoContract]
        public class AuthData
        {
            private string token;

            [ProtoMember(1)]
            public string Token
            {
                get { return token; }
                set { token = value; }
            }

            private string userID;

            [ProtoMember(2)]
            public string UserID
            {
                get { return userID; }
                set { userID = value; }
            }

            private string additionalToken;

            [ProtoMember(3)]
            public string AdditionalToken
            {
                get { return additionalToken; }
                set { additionalToken = value; }
            }

            private AuthProvider provider;

            [ProtoMember(4)]
            public AuthProvider Provider
            {
                get { return provider; }
                set { provider = value; }
            }

            private string email;

            [ProtoMember(5)]
            public string Email
            {
                get { return email; }
                set { email = value; }
            }

            private string password;

            [ProtoMember(6)]
            public string Password
            {
                get { return password; }
                set { password = value; }
            }
        }

        public event EventHandler<AuthenticationEventArgs> AuthenticationProviderCompleted;
        public event EventHandler AuthenticationCompleted;
        public event EventHandler<AuthenticationEventArgs> AuthenticationFailed;
        public event EventHandler<AuthenticationEventArgs> AuthenticationProviderFailed;

        public event EventHandler UserCreationCompleted;
        public event EventHandler<AuthenticationEventArgs> UserCreationFailed;

        /// <summary>
        /// The null check on the delegate means raising with no subscribers does nothing instead of
        /// throwing NullReferenceException.
        /// </summary>
        protected void OnUserCreationCompleted()
        {
            if (UserCreationCompleted != null)
                UserCreationCompleted(this, new EventArgs());
        }

        /// <summary>
        /// The status passed in is paired with currentUser as it stands at call time.
        /// </summary>
        protected void OnUserCreationFailed(ResponseMessage status)
        {
            if (UserCreationFailed != null)
                UserCreationFailed(this, new AuthenticationEventArgs(currentUser, status));
        }

        private static readonly int retry;

        /// <summary>
        /// Public, unlike the user-creation raisers, so code outside this class can announce that
        /// authentication finished.
        /// </summary>
        public void OnAuthenticationCompleted()
        {
            if (AuthenticationCompleted != null)
                AuthenticationCompleted(this, new EventArgs());
        }

        public void OnAuthenticationFailed(bool manualSignIn, ResponseMessage status)
        {
            if (AuthenticationFailed != null)
                AuthenticationFailed(this, new AuthenticationEventArgs(currentUser, status));
        }
    }
}
