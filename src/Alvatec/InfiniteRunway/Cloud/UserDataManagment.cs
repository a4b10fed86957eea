using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.Cloud
{
	#region Auth Data Contract

	/// <summary>
	/// Client access token.
	/// </summary>
	[DataContract]
	public class AccessToken
	{
		/// <summary>
		/// Gets or sets the token ID.
		/// </summary>
		/// <value>The token ID.</value>
		[DataMember]
		public string TokenID { get; set; }

		/// <summary>
		/// Gets or sets the user ID.
		/// </summary>
		/// <value>The user ID.</value>
		[DataMember]
		public string UserID { get; set; }

		/// <summary>
		/// Gets or sets the creation date.
		/// </summary>
		/// <value>The creation date.</value>
		[DataMember]
		public DateTime RequestTime { get; set; }
	}

	/// <summary>
	/// Global auth access token info.
	/// </summary>
	[DataContract]
	public class GlobalAuthAccessTokenInfo
	{
		/// <summary>
		/// Gets or sets the state.
		/// </summary>
		/// <value>The state.</value>
		[DataMember]
		public AccessTokenState State { get; set; }
	}

	/// <summary>
	/// Client user/login ID request for obtaining token
	/// </summary>
	[DataContract]
	public class UserIDRequest
	{
		/// <summary>
		/// Gets or sets the user email.
		/// </summary>
		/// <value>The user email.</value>
		[DataMember]
		public string Email { get; set; }

		/// <summary>
		/// Gets or sets the login ID.
		/// </summary>
		/// <value>The login ID.</value>
		[DataMember]
		public string LoginID { get; set; }
	}

	/// <summary>
	/// Token request response.
	/// </summary>
	[DataContract]
	public class UserIDResponse
	{
		/// <summary>
		/// Gets or sets the user ID.
		/// </summary>
		/// <value>The user ID.</value>
		[DataMember]
		public string UserID { get; set; }

		/// <summary>
		/// Gets or sets the message.
		/// </summary>
		/// <value>The message.</value>
		[DataMember]
		public string Message { get; set; }

		/// <summary>
		/// Gets or sets the code.
		/// </summary>
		/// <value>The code.</value>
		[DataMember]
		public int Code { get; set; }
	}

	#endregion

	#region User Authentication

	/// <summary>
	/// User account linking request.
	/// </summary>
	[DataContract]
	public class LinkUserAccountRequest : CreateUserRequest
	{
		/// <summary>
		/// Gets or sets the user ID.
		/// </summary>
		/// <value>The user ID.</value>
		[DataMember]
		public string UserID { get; set; }

		/// <summary>
		/// Gets or sets the auth token.
		/// </summary>
		/// <value>The auth token.</value>
		[DataMember]
		public string AuthToken { get; set; }
	}

	/// <summary>
	/// User account creation request.
	/// </summary>
	[DataContract]
	public class CreateUserRequest
	{
		/// <summary>
		/// Gets or sets the user first name.
		/// </summary>
		/// <value>The first name.</value>
		[DataMember]
		public string FirstName { get; set; }

		/// <summary>
		/// Gets or sets the user last name.
		/// </summary>
		/// <value>The last name.</value>
		[DataMember]
		public string LastName { get; set; }

		/// <summary>
		/// Gets or sets the email address.
		/// </summary>
		/// <value>The email.</value>
		[DataMember]
		public string Email { get; set; }

		/// <summary>
		/// Gets or sets the password.
		/// </summary>
		/// <value>The password.</value>
		[DataMember]
		public string Password { get; set; }

		/// <summary>
		/// Gets or sets the Auth ID.
		/// </summary>
		/// <value>The Auth ID.</value>
		[DataMember]
		public string AuthID { get; set; }

		/// <summary>
		/// Gets or sets the profile information blob.
		/// </summary>
		/// <value>The profile information.</value>
		[DataMember]
		public string ProfileInformation { get; set; }


		/// <summary>
		/// Gets or sets the access token. Internal use by service calls - not client API
		/// </summary>
		/// <value>The access token.</value>
		[DataMember]
		public oAuthAccessTokenInfo AccessToken { get; set; }
	}

	/// <summary>
	/// User creation response.
	/// </summary>
	[DataContract]
	public class CreateUserResponse
	{
		/// <summary>
		/// Gets or sets the response message.
		/// </summary>
		/// <value>The response message.</value>
		[DataMember]
		public string Message { get; set; }

		/// <summary>
		/// Gets or sets the response code.
		/// </summary>
		/// <value>The response code.</value>
		[DataMember]
		public int Code { get; set; }

		/// <summary>
		/// Gets or sets the user ID.
		/// </summary>
		/// <value>The user ID.</value>
		[DataMember]
		public string UserID { get; set; }

		/// <summary>
		/// Gets or sets the login ID.
		/// </summary>
		/// <value>The login ID.</value>
		[DataMember]
		public string LoginID { get; set; }

		/// <summary>
		/// Gets or sets the display name.
		/// </summary>
		/// <value>The display name.</value>
		[DataMember]
		public string DisplayName { get; set; }

		/// <summary>
		/// Gets or sets the call sign.
		/// </summary>
		/// <value>The call sign.</value>
		[DataMember]
		public string CallSign { get; set; }

		/// <summary>
		/// Gets or sets the user's status.
		/// </summary>
		/// <value>The status.</value>
		[DataMember]
		public short Status { get; set; }

		public CreateUserResult Result { get; set; }
	}

	/// <summary>
	/// Token authentication response.
	/// </summary>
	[DataContract]
	public class oAuthAccessTokenInfo
	{
		/// <summary>
		/// Gets or sets the access token.
		/// </summary>
		/// <value>The access token.</value>
		[DataMember(Name = "access_token")]
		public string AccessToken { get; set; }

		/// <summary>
		/// Gets or sets the token type.
		/// </summary>
		/// <value>The type of the token.</value>
		[DataMember(Name = "token_type")]
		public string TokenType { get; set; }

		/// <summary>
		/// Gets or sets the refresh token.
		/// </summary>
		/// <value>The refresh token.</value>
		[DataMember(Name = "refresh_token")]
		public string RefreshToken { get; set; }

		/// <summary>
		/// Gets or sets the expiry time.
		/// </summary>
		/// <value>The expires in.</value>
		[DataMember(Name = "expires_in")]
		public int ExpiresIn { get; set; }

		/// <summary>
		/// Gets or sets the request time.
		/// </summary>
		/// <value>The request time.</value>
		[DataMember]
		public DateTime RequestTimeUtc { get; set; }

		/// <summary>
		/// The provider the token is from, and the player it names, for the older API's sign-in.
		/// </summary>
		public AuthProvider Provider { get; set; }

		public string FirstName { get; set; }

		public string LastName { get; set; }

		public string Email { get; set; }
	}

	/// <summary>
	/// User information data contract.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class UserInfo
	{
		/// <summary>
		/// Gets or sets the login ID.
		/// </summary>
		/// <value>The login ID.</value>
		[DataMember]
		public string LoginID { get; set; }

		/// <summary>
		/// Gets or sets the access token info.
		/// </summary>
		/// <value>The access token info.</value>
		[DataMember]
		public oAuthAccessTokenInfo AccessToken { get; set; }

		/// <summary>
		/// Gets or sets the user email.
		/// </summary>
		/// <value>The email.</value>
		[DataMember]
		public string Email { get; set; }

		/// <summary>
		/// Gets or sets the first name.
		/// </summary>
		/// <value>The first name.</value>
		[DataMember]
		public string FirstName { get; set; }

		/// <summary>
		/// Gets or sets the last name.
		/// </summary>
		/// <value>The last name.</value>
		[DataMember]
		public string LastName { get; set; }

		/// <summary>
		/// Gets or sets the profile information.
		/// </summary>
		/// <value>The profile information.</value>
		[DataMember]
		public string ProfileInformation { get; set; }

		/// <summary>
		/// For an update: the new e-mail address (the old one is Email).
		/// </summary>
		public string NewEmail { get; set; }

		/// <summary>
		/// Gets or sets the user password.
		/// </summary>
		/// <value>The password.</value>
		[DataMember]
		public string Password { get; set; }

		/// <summary>
		/// Gets or sets the user ID.
		/// </summary>
		/// <value>The user ID.</value>
		[DataMember]
		public string UserID { get; set; }

		/// <summary>
		/// Gets or sets the provider.
		/// </summary>
		/// <value>The provider.</value>
		[DataMember]
		public AuthProvider Provider { get; set; }

		/// <summary>
		/// Gets or sets the call sign.
		/// </summary>
		/// <value>The call sign.</value>
		[DataMember]
		public string CallSign { get; set; }

		/// <summary>
		/// Gets or sets the user status.
		/// </summary>
		/// <value>The user status.</value>
		[DataMember]
		public UserStatus Status { get; set; }

		/// <summary>
		/// Gets or sets the display name.
		/// </summary>
		/// <value>The display name.</value>
		[DataMember]
		public string DisplayName { get; set; }

		/// <summary>
		/// Gets or sets the authentication token.
		/// </summary>
		/// <value>The authentication token.</value>
		[DataMember]
		public string AuthenticationToken { get; set; }

		/// <summary>
		/// The account page's figures of the player: the signed-in name, the older API's
		/// subscriptions and the logbook's totals; the rest the cloud does not give.
		/// </summary>
		public string Username => InfiniteRunwayGame.Instance.AuthManager.Status.User?.Username;
		public string Callsign => CallSign;
		public int Role { get; set; }
		public int DenyCounter { get; set; }
		public int AvatarIndex { get; set; } = -1;
		public int Grade { get; set; }
		public GradedFlight[] BestGradedFlights { get; set; } = new GradedFlight[3];
		public SubscriptionStatus[] Subscription => ApiCall.CurrentLoginResponse.Subscriptions ?? new SubscriptionStatus[0];
		public double TotalFlightTime => LogbookService.TotalTime;
		public double MultiPilotFlightTime { get; set; }
		public int TotalLanding => LogbookService.LandingCount;
		public int ATCLicense { get; set; }
		public int PilotLicense { get; set; }

		/// <summary>
		/// Gets a value indicating whether this <see cref="UserInfo"/> is linked.
		/// </summary>
		/// <value><c>true</c> if is linked; otherwise, <c>false</c>.</value>
		[DataMember]
        public bool IsLinked { get; internal set; }
	}

	#endregion

	#region Social Network User Info

	/// <summary>
	/// Facebook user info.
	/// </summary>
	[DataContract]
	internal class FacebookUserInfo
	{
		/// <summary>
		/// Gets the identifier.
		/// </summary>
		/// <value>The identifier.</value>
		[DataMember(Name = "id")]
		public string ID;

		/// <summary>
		/// Gets or sets the bio.
		/// </summary>
		/// <value>The bio.</value>
		[DataMember(Name = "bio")]
		public string Bio;

		/// <summary>
		/// Gets the email.
		/// </summary>
		/// <value>The email.</value>
		[DataMember(Name = "email")]
		public string Email;

		/// <summary>
		/// Gets the first name.
		/// </summary>
		/// <value>The first name.</value>
		[DataMember(Name = "first_name")]
		public string FirstName;

		/// <summary>
		/// Gets the gender.
		/// </summary>
		/// <value>The gender.</value>
		[DataMember(Name = "gender")]
		public string Gender;

		/// <summary>
		/// Gets the last name.
		/// </summary>
		/// <value>The last name.</value>
		[DataMember(Name = "last_name")]
		public string LastName;

		/// <summary>
		/// Gets the link.
		/// </summary>
		/// <value>The link.</value>
		[DataMember(Name = "link")]
		public string Link;

		/// <summary>
		/// Gets the locale.
		/// </summary>
		/// <value>The locale.</value>
		[DataMember(Name = "locale")]
		public string Locale;

		/// <summary>
		/// Gets the name.
		/// </summary>
		/// <value>The name.</value>
		[DataMember(Name = "name")]
		public string Name;

		/// <summary>
		/// Gets the time zone offset.
		/// </summary>
		/// <value>The time zone.</value>
		[DataMember(Name = "timezone")]
		public string TimeZone;
	}

	/// <summary>
	/// Google user information.
	/// </summary>
	[DataContract]
	internal class GoogleUserInfoEmail
	{
		/// <summary>
		/// Gets or sets the email.
		/// </summary>
		/// <value>The email.</value>
		[DataMember(Name = "value")]
		public string Email { get; set; }
	}

	/// <summary>
	/// Google user information.
	/// </summary>
	[DataContract]
	internal class GoogleUserInfoName
	{
		/// <summary>
		/// Gets or sets the last name.
		/// </summary>
		/// <value>The last name.</value>
		[DataMember(Name = "familyName")]
		public string LastName { get; set; }
		/// <summary>
		/// Gets or sets the first name.
		/// </summary>
		/// <value>The first name.</value>
		[DataMember(Name = "givenName")]
		public string FirstName { get; set; }
	}

	/// <summary>
	/// Google user information.
	/// </summary>
	[DataContract]
	internal class GoogleUserInfo
	{
		/// <summary>
		/// The occupation.
		/// </summary>
		[DataMember(Name = "occupation")]
		public string Occupation;

		/// <summary>
		/// The gender.
		/// </summary>
		[DataMember(Name = "gender")]
		public string Gender;

		/// <summary>
		/// The emails.
		/// </summary>
		[DataMember(Name = "emails")]
		public List<GoogleUserInfoEmail> Emails;

		/// <summary>
		/// The name of the display.
		/// </summary>
		[DataMember(Name = "displayName")]
		public string Name;

        /// <summary>
        /// The name.
        /// </summary>
        [DataMember(Name = "name")]
        public GoogleUserInfoName NameInfo;

		/// <summary>
		/// The about me.
		/// </summary>
		[DataMember(Name = "aboutMe")]
		public string AboutMe;

		/// <summary>
		/// The identifier.
		/// </summary>
		[DataMember(Name = "id")]
		public string ID;
	}

	#endregion

	#region App Purchase Verification

	/// <summary>
	/// Purchase receipt verification response from the servers.
	/// </summary>
	[DataContract]
	public class ReceiptVerificationResponse
	{
		/// <summary>
		/// Gets or sets the response code.
		/// </summary>
		/// <value>The response code.</value>
		[DataMember]
		public PurchaseRegistrationResponseCode ResponseCode { get; set; }

		/// <summary>
		/// Gets or sets the transaction info.
		/// </summary>
		/// <value>The transaction info.</value>
		[DataMember]
		public string TransactionInfo { get; set; }

		/// <summary>
		/// Gets or sets the verified purchases.
		/// </summary>
		/// <value>The purchases.</value>
		[DataMember]
		public VerifiedPurchase[] Purchases { get; set; }
	}

	/// <summary>
	/// Verified purchases data contract.
	/// </summary>
	[DataContract]
	public class VerifiedPurchase
	{
		/// <summary>
		/// Gets or sets the product ID.
		/// </summary>
		/// <value>The product ID.</value>
		[DataMember]
		public string ProductID { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="VerifiedPurchase"/> is purchased.
		/// </summary>
		/// <value><c>true</c> if purchased; otherwise, <c>false</c>.</value>
		[DataMember]
		public bool Purchased { get; set; }
	}

	/// <summary>
	/// Check subscription request object.
	/// </summary>
	[DataContract]
	public class CheckSubscriptionExRequest
	{
		/// <summary>
		/// Gets or sets the purchases.
		/// </summary>
		/// <value>The purchases.</value>
		[DataMember]
		public PurchaseInfo[] Purchases { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to create an account if it
		/// doesn't already exist.
		/// </summary>
		/// <value><c>true</c> if create account if not found; otherwise, <c>false</c>.</value>
		[DataMember]
		public bool CreateAccountIfNotFound { get; set; }
	}

	#endregion
}
