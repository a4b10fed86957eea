/*
 * Defines the data contracts for the request and response messages that a DataContractSerializer
 * reads and writes, each one wrapped in a MessageContainer. Each request class defined here
 * derives from RequestBase, which adds UserID, PlatformID and DeviceUserID. Most response classes
 * derive from ResponseBase, which adds UserID and Status. Both bases share the empty MessageBase
 * root. MessageContainer declares its Message member as MessageBase, so the concrete class name
 * travels on the wire and is resolved on read through the container's KnownType list. Only
 * properties marked DataMember belong to a contract; the private fields carry no DataMember and
 * are not written.
 */
using Alvatec.InfiniteRunway.Cloud;

namespace RenleLix.DataTypes
{

	/// <summary>
	/// Root of the message hierarchy, with no data members of its own. It serves as the declared
	/// type of MessageContainer.Message, so any request or response can be placed there.
	/// DataContractSerializer requires the base of a data contract type to be a data contract too,
	/// so this empty class still needs its DataContract attribute.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	public class MessageBase
	{
		/// <summary>
		/// NoInlining stops the JIT from inlining this constructor into its callers, so it is
		/// always entered as a call of its own. The same attribute is repeated on every constructor
		/// and setter in this namespace.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public MessageBase()
		{
		}
	}
	
	/// <summary>
	/// Common header for requests. With no Order set, DataContractSerializer writes base-class
	/// members first and sorts each class's own members alphabetically. For LoginRequest that gives
	/// DeviceUserID, PlatformID and UserID, then Email, Password, Username and Version.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	public class RequestBase : MessageBase
	{

		/// <summary>
		/// This field has no DataMember, so it is not part of the serialized contract; only the
		/// PlatformID property is.
		/// </summary>
		private PlatformID platformID;

		private string deviceUserID;
		
		/// <summary>
		/// UserID has no backing field in this class. As a System.Guid it is a value type and
		/// cannot be null; its default is Guid.Empty.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute()]
		public System.Guid UserID
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}
		
		/// <summary>
		/// The property has the same name as its type. Where the name PlatformID appears in a type
		/// position, C# resolves it to the type, so the declaration compiles.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute()]
		public PlatformID PlatformID
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}
		
		/// <summary>
		/// Unlike UserID, a string can be null. EmitDefaultValue is left at its default of true, so
		/// a null value is written as an element marked nil rather than left out.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute()]
		public string DeviceUserID
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}

		/// <summary>
		/// DataContractSerializer does not run constructors when it deserializes. Any setup added
		/// here would run only for instances created in code, never for instances read from the
		/// wire.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public RequestBase()
		{
		}
	}

	/// <summary>
	/// Common header for responses. Status and UserID come before every member a subclass declares,
	/// and Status is written before UserID because S sorts before U.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	public class ResponseBase : MessageBase
	{

		/// <summary>
		/// This field is not marked DataMember, so it stays out of the contract; the Status
		/// property is the serialized member.
		/// </summary>
		private ResponseMessage status;
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public System.Guid UserID
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public ResponseMessage Status
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ResponseBase()
		{
		}
	}
	
	// Envelope for a single message. Each KnownType entry lets the serializer accept that concrete
	// class where Message is declared as MessageBase. Writing or reading a subtype that is absent
	// from this list raises a SerializationException. A new request or response class therefore
	// has to be added here, not just derived from RequestBase or ResponseBase.
	[System.Runtime.Serialization.DataContractAttribute()]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.LoginRequest))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.LoginResponse))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.PurchaseCoinPackRequest))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.PurchaseCoinPackResponse))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.PurchaseGameItemRequest))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.PurchaseGameItemResponse))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.UpdateUsernameRequest))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.UpdateUsernameResponse))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.UpdateEmailRequest))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.UpdateEmailResponse))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.RetrievePurchasedItemsRequest))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.RetrievePurchasedItemsResponse))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.UploadFlightRequest))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.UploadFlightResponse))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.UploadScoreRequest))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.UploadScoreResponse))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.GetLeaderboardScoresRequest))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.GetLeaderboardScoresResponse))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.GetFlightRankingRequest))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.GetFlightRankingResponse))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.GetUserFlightRankingRequest))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.GetUserFlightRankingResponse))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.TransferUsersRequest))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.TransferUsersResponse))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.GetUserFlightRankingResponse))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.GetCoinPacksRequest))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.GetCoinPacksResponse))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.GetGameItemsRequest))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.GetGameItemsResponse))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.CheckSystemsRequest))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.CheckSystemsResponse))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.RegisterUserRequest))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.RegisterUserResponse))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.GetUsersRequest))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.GetUsersResponse))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.GiftItemRequest))]
	[System.Runtime.Serialization.KnownTypeAttribute(typeof(RenleLix.DataTypes.GiftItemResponse))]
	public class MessageContainer
	{

		// This field has no DataMember attribute and does not appear in the serialized envelope.
		private MessageBase message;
		
		// The element written for Message carries an xsi:type attribute that names the concrete
		// class, for example LoginRequest. On read, the serializer matches that name against the
		// KnownType list to rebuild the right subtype.
		[System.Runtime.Serialization.DataMemberAttribute()]
		public MessageBase Message
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}
		
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public MessageContainer()
		{
		}
	}
	
	/// <summary>
	/// Adds nothing to the RequestBase header, so the class of the message is the whole request.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	public class CheckSystemsRequest : RequestBase
	{
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public CheckSystemsRequest()
		{
		}
	}
	
	/// <summary>
	/// Derives from RequestBase, not ResponseBase. Its serialized form therefore carries
	/// DeviceUserID, PlatformID and UserID ahead of AllSystemsAvailable and Message, and it has no
	/// Status member.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	public class CheckSystemsResponse : RequestBase
	{

		private bool allSystemsAvailable;

		private string message;
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool AllSystemsAvailable
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}
		
		/// <summary>
		/// A plain string member of this contract. It shares only its name with
		/// MessageContainer.Message, which holds a whole MessageBase.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute()]
		public string Message
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public CheckSystemsResponse()
		{
		}
	}
	
	/// <summary>
	/// Adds credentials and a Version string to the request header. Its own members are written in
	/// the order Email, Password, Username, Version, whatever order they are declared in.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	public class LoginRequest : RequestBase
	{

		private byte[] password;

		private string email;

		private string username;

		private string version;
		
		/// <summary>
		/// DataContractSerializer writes a byte array as base64 text, and a null array as nil. The
		/// contract itself sets no length for the array.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute()]
		public byte[] Password
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public string Email
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public string Username
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public string Version
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public LoginRequest()
		{
		}
	}
	
	/// <summary>
	/// Extends the response header with account state: a coin balance, identity strings, a Guid
	/// list of purchases, a DisablePurchases flag and two running totals. After Status and UserID,
	/// the members are written as Coins, DisablePurchases, Email, Purchases, TotalFlightTime,
	/// TotalLandingCount, Username.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	public class LoginResponse : ResponseBase
	{

		private decimal coins;

		private string email;

		private string username;

		private bool disablePurchases;

		private int totalFlightTime;

		private int totalLandingCount;
		
		/// <summary>
		/// A decimal holds base-10 amounts exactly, so 0.10 plus 0.20 totals exactly 0.30, which a
		/// double would not.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute()]
		public decimal Coins
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public string Email
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public string Username
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}
		
		/// <summary>
		/// Purchases has no backing field. On the wire, an empty array and a null array differ: the
		/// first is written as an element with zero children, the second as nil.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute()]
		public System.Guid[] Purchases
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public bool DisablePurchases
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}
		
		/// <summary>
		/// Signed 32-bit, so no total above 2,147,483,647 can be carried. The same bound applies to
		/// TotalLandingCount.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute()]
		public int TotalFlightTime
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public int TotalLandingCount
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public LoginResponse()
		{
		}
	}
	
	/// <summary>
	/// Names the coin pack by Guid and passes the store receipt as an opaque string. After the
	/// header, the members are written as CoinPackID, then StoreReceipt.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	public class PurchaseCoinPackRequest : RequestBase
	{

		private string storeReceipt;
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public System.Guid CoinPackID
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public string StoreReceipt
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public PurchaseCoinPackRequest()
		{
		}
	}
	
	/// <summary>
	/// Adds only a Coins balance to the response header. It is the same decimal type as
	/// LoginResponse.Coins.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	public class PurchaseCoinPackResponse : ResponseBase
	{

		private decimal coins;
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public decimal Coins
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public PurchaseCoinPackResponse()
		{
		}
	}
	
	/// <summary>
	/// Mirrors PurchaseCoinPackRequest, with GameItemID in place of CoinPackID. It is written as
	/// GameItemID, then StoreReceipt.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	public class PurchaseGameItemRequest : RequestBase
	{

		private string storeReceipt;
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public System.Guid GameItemID
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public string StoreReceipt
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public PurchaseGameItemRequest()
		{
		}
	}
	
	/// <summary>
	/// Like PurchaseCoinPackResponse, the only member added to the header is a Coins balance.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	public class PurchaseGameItemResponse : ResponseBase
	{

		private decimal coins;
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public decimal Coins
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public PurchaseGameItemResponse()
		{
		}
	}
	
	/// <summary>
	/// Carries the new Username as its only member beyond the request header.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	public class UpdateUsernameRequest : RequestBase
	{

		private string username;
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public string Username
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public UpdateUsernameRequest()
		{
		}
	}
	
	/// <summary>
	/// Adds no members, so this reply conveys its outcome only through the inherited Status and
	/// UserID.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	public class UpdateUsernameResponse : ResponseBase
	{
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public UpdateUsernameResponse()
		{
		}
	}
	
	/// <summary>
	/// Carries the new Email as its only member beyond the request header.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	public class UpdateEmailRequest : RequestBase
	{

		private string email;
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public string Email
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public UpdateEmailRequest()
		{
		}
	}
	
	/// <summary>
	/// Unlike UpdateUsernameResponse, this reply carries its own Email member in addition to the
	/// header.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	public class UpdateEmailResponse : ResponseBase
	{

		private string email;
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public string Email
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public UpdateEmailResponse()
		{
		}
	}
	
	/// <summary>
	/// Holds the same three credential members as LoginRequest, without Version. The members are
	/// declared as Username, Password, Email but are written alphabetically as Email, Password,
	/// Username.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	public class RegisterUserRequest : RequestBase
	{

		private string username;

		private byte[] password;

		private string email;
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public string Username
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}
		
		/// <summary>
		/// Same type as LoginRequest.Password, so it is serialized as base64 text in the same way.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute()]
		public byte[] Password
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public string Email
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public RegisterUserRequest()
		{
		}
	}
	
	/// <summary>
	/// Adds nothing beyond Status and UserID.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	public class RegisterUserResponse : ResponseBase
	{
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public RegisterUserResponse()
		{
		}
	}
	
	/// <summary>
	/// Has no members of its own; the header alone makes up the request.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	public class GetCoinPacksRequest : RequestBase
	{
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public GetCoinPacksRequest()
		{
		}
	}

	/// <summary>
	/// Returns the catalogue as an array of CoinPackItem. That element type must itself be
	/// serializable by DataContractSerializer for the array to be written.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	public class GetCoinPacksResponse : ResponseBase
	{

		private CoinPackItem[] coinPacks;
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public CoinPackItem[] CoinPacks
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public GetCoinPacksResponse()
		{
		}
	}
	
	/// <summary>
	/// Has no members of its own; only the header is sent.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	public class GetGameItemsRequest : RequestBase
	{
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public GetGameItemsRequest()
		{
		}
	}
	
	/// <summary>
	/// Returns an array of GameItem objects. The GameItems member of GiftItemRequest shares the
	/// name but holds Guid identifiers instead.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	public class GetGameItemsResponse : ResponseBase
	{

		private GameItem[] gameItems;
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public GameItem[] GameItems
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public GetGameItemsResponse()
		{
		}
	}
	
	/// <summary>
	/// Has no members of its own; the header alone makes up the request.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	public class RetrievePurchasedItemsRequest : RequestBase
	{
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public RetrievePurchasedItemsRequest()
		{
		}
	}
	
	/// <summary>
	/// GameItemIDs is a Guid array, the same shape as LoginResponse.Purchases, and it has no
	/// backing field.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	public class RetrievePurchasedItemsResponse : ResponseBase
	{
		[System.Runtime.Serialization.DataMemberAttribute()]
		public System.Guid[] GameItemIDs
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}
		
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public RetrievePurchasedItemsResponse()
		{
		}
	}
	
	/// <summary>
	/// Selects a leaderboard by Guid together with a TimeScope. The members are written in the
	/// order LeaderboardID, TimeScope.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	public class GetLeaderboardScoresRequest : RequestBase
	{

		private TimeScope timeScope;
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public System.Guid LeaderboardID
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public TimeScope TimeScope
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public GetLeaderboardScoresRequest()
		{
		}
	}
	
	/// <summary>
	/// Returns the entries as a ScoreItem array, the same element type used by
	/// GetFlightRankingResponse.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	public class GetLeaderboardScoresResponse : ResponseBase
	{

		private ScoreItem[] items;
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public ScoreItem[] Items
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public GetLeaderboardScoresResponse()
		{
		}
	}
	
	/// <summary>
	/// MaxCount is written before TimeScope, following alphabetical order. Nothing in the contract
	/// bounds MaxCount, so zero or a negative value passes through serialization unchanged.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	public class GetFlightRankingRequest : RequestBase
	{

		private TimeScope timeScope;

		private int maxCount;
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public TimeScope TimeScope
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public int MaxCount
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public GetFlightRankingRequest()
		{
		}
	}
	
	/// <summary>
	/// Returns two separate ScoreItem arrays, written in the order FlightTimeEntries, then
	/// LandingEntries. Either array may be null or empty independently of the other.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	public class GetFlightRankingResponse : ResponseBase
	{

		private ScoreItem[] flightTimeEntries;

		private ScoreItem[] landingEntries;
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public ScoreItem[] FlightTimeEntries
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public ScoreItem[] LandingEntries
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public GetFlightRankingResponse()
		{
		}
	}
	
	/// <summary>
	/// Carries only a TimeScope. Unlike GetFlightRankingRequest it has no MaxCount, because it asks
	/// about a single user.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	public class GetUserFlightRankingRequest : RequestBase
	{

		private TimeScope timeScope;
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public TimeScope TimeScope
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public GetUserFlightRankingRequest()
		{
		}
	}
	
	/// <summary>
	/// Four int members, written in the order FlightTimeRank, LandingCountRank, TotalFlightTime,
	/// TotalLandingCount. The two totals have the same names and type as the members in
	/// LoginResponse.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	public class GetUserFlightRankingResponse : ResponseBase
	{

		private int flightTimeRank;

		private int landingCountRank;

		private int totalLandingCount;

		private int totalFlightTime;
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public int FlightTimeRank
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public int LandingCountRank
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public int TotalLandingCount
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public int TotalFlightTime
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public GetUserFlightRankingResponse()
		{
		}
	}
	
	/// <summary>
	/// GameItems here is an array of Guid identifiers, not of GameItem objects as in
	/// GetGameItemsResponse. There is no backing field.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	public class GiftItemRequest : RequestBase
	{
		[System.Runtime.Serialization.DataMemberAttribute()]
		public System.Guid[] GameItems
		{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {}
		}
		
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public GiftItemRequest()
		{
		}
	}
	
	/// <summary>
	/// Adds nothing to the response header; only Status and UserID are returned.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
	public class GiftItemResponse : ResponseBase
	{
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public GiftItemResponse()
		{
		}
	}
}
