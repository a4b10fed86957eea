using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using ProtoBuf;

using RenleLix.DataTypes;
using PlatformID = RenleLix.DataTypes.PlatformID;

namespace Alvatec.InfiniteRunway.Cloud
{
	/// <summary>
	/// Information about the specific session.
	/// </summary>
	[DataContract()]
	public class SessionInfo
	{
		/// <summary>
		/// These "" defaults hold for instances built with new. DataContractSerializer does not run
		/// field initializers when it deserializes, so a string member missing from the payload
		/// arrives as null rather than empty.
		/// </summary>
		string serverRegion = "";

		/// <summary>
		/// String identifying the region of the server.
		/// </summary>
		[DataMember()]
		public string ServerRegion { set { serverRegion = value; } get { return serverRegion; } }

		string server = "";

		/// <summary>
		/// Gets or sets the server.
		/// </summary>
		[DataMember()]
		public string Server { set { server = value; } get { return server; } }

		int maxUsers = 0;

		/// <summary>
		/// Gets or sets the maximum users.
		/// </summary>
		[DataMember()]
		public int MaxUsers { set { maxUsers = value; } get { return maxUsers; } }

		string description = "";

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		[DataMember()]
		public string Description { set { description = value; } get { return description; } }

		string id = "";

		/// <summary>
		/// Gets or sets the id.
		/// </summary>
		[DataMember()]
		public string Id { set { id = value; } get { return id; } }

		string name = "";

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		[DataMember()]
		public string Name { set { name = value; } get { return name; } }

		int userCount = 0;

		/// <summary>
		/// Gets or sets the user count.
		/// </summary>
		[DataMember()]
		public int UserCount { set { userCount = value; } get { return userCount; } }
        
        /// <summary>
        /// Gets the load.
        /// </summary>
        public int Load { get; private set; } = 0;

        
        /// <summary>
        /// Load, LoadString and MinStandingString have private setters and no DataMember attribute.
        /// They are never filled from the payload and keep 0 or "" unless set inside this class.
        /// </summary>
        public string LoadString { get; private set; } = "";

		/// <summary>
		/// Gets the minimum standing.
		/// </summary>
		public string MinStandingString { get; private set; } = "";

        SessionType type = SessionType.GlobalPool;
        
        /// <summary>
        /// Gets the type.
        /// </summary>
        [DataMember()]
        public SessionType Type { set { type = value; } get { return type; } }

        SessionProtocol protocol = SessionProtocol.TCP;
        
        /// <summary>
        /// Gets the protocol.
        /// </summary>
        [DataMember()]
        public SessionProtocol Protocol { set { protocol = value; } get { return protocol; } }

        bool compression = false;
        
        /// <summary>
        /// Gets a value indicating whether this <see cref="Alvatec.InfiniteRunway.Cloud.SessionInfo"/> compression.
        /// </summary>
        [DataMember()]
        public bool Compression { set { compression = value; } get { return compression; } }

        /// <summary>
        /// ServerHost, ServerPort and SessionConfiguration carry no DataMember attribute and are
        /// not part of the payload. Only the Configuration string above is exchanged. serverHost
        /// has no initializer, so it is null, not empty, until assigned.
        /// </summary>
        string serverHost;
        
        /// <summary>
        /// Gets or sets the server host.
        /// </summary>
        /// <value>The server host.</value>
        public string ServerHost { set { serverHost = value; } get { return serverHost; } }

        int serverPort;
        
        /// <summary>
        /// Gets the server port.
        /// </summary>
        /// <value>The server port.</value>
        public int ServerPort { set { serverPort = value; } get { return serverPort; } }

        string version = "";
        
        /// <summary>
        /// Gets the version.
        /// </summary>
        [DataMember()]
        public string Version { set { version = value; } get { return version; } }

        string configuration = "";

        /// <summary>
        /// Gets the configuration.
        /// </summary>
        [DataMember()]
        public string Configuration { set { configuration = value; } get { return configuration; } }

        SessionConfiguration sessionConfiguration = null;
        
        /// <summary>
        /// Gets the session configuration.
        /// </summary>
        public SessionConfiguration SessionConfiguration { set { sessionConfiguration = value; } get { return sessionConfiguration; } }
        
		Dictionary<AirportClassification, AirspaceRule> airspaceRulesByClass;
	}

	/// <summary>
	/// Subscription status.
	/// </summary>
	[DataContract()]
	[ProtoContract()]
	public class SubscriptionStatus
	{
		/// <summary>
		/// The ProtoMember numbers 1 to 4 are the protobuf wire tags, separate from the DataMember
		/// encoding. Changing or reusing one makes previously encoded data land in the wrong
		/// member. ExpirationDate defaults to local DateTime.Now at construction, so a status whose
		/// date is never set carries its creation time.
		/// </summary>
		string productID = "";

		/// <summary>
		/// Gets or sets the product identifier.
		/// </summary>
		/// <value>The product I.</value>
		[DataMember()]
		[ProtoMember(1)]
		public string ProductID { set { productID = value; } get { return productID; } }

		bool isValid = false;
		
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Alvatec.InfiniteRunway.Cloud.SubscriptionStatus"/> is valid.
		/// </summary>
		/// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
		[DataMember()]
		[ProtoMember(2)]
		public bool IsValid { set { isValid = value; } get { return isValid; } }

		public bool Active => isValid;
		
		/// <summary>
		/// Gets or sets the expiration date.
		/// </summary>
		/// <value>The expiration date.</value>
		[DataMember()]
		[ProtoMember(3)]
		public DateTime ExpirationDate { set; get; } = DateTime.Now;

		string state = "";

		/// <summary>
		/// Gets or sets the state.
		/// </summary>
		/// <value>The state.</value>
		[DataMember()]
		[ProtoMember(4)]
		public string State { set { state = value; } get { return state; } }
	}
	
	/// <summary>
	/// Subscription status request.
	/// </summary>
	[DataContract()]
	public class SubscriptionStatusRequest
	{
		/// <summary>
		/// Gets or sets the user identifier.
		/// </summary>
		/// <value>The user identifier.</value>
		[DataMember()]
		public Guid UserID
		{ get; set; }
	}
	
	/// <summary>
	/// Sessions request.
	/// </summary>
	[DataContract()]
	public class SessionsRequest
	{
		/// <summary>
		/// Gets or sets the user identifier.
		/// </summary>
		/// <value>The user identifier.</value>
		[DataMember()]
		public Guid UserID
		{ set; get; }
		
		/// <summary>
		/// System.Version is a reference type with no initializer here, so Version is null until
		/// assigned.
		/// </summary>
		System.Version version;
		bool beta;

		/// <summary>
		/// Gets or sets the version.
		/// </summary>
		/// <value>The version.</value>
		[DataMember()]
		public System.Version Version
		{ set { version = value; } get { return version; } }
		
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Alvatec.InfiniteRunway.Cloud.SessionsRequest"/> beta.
		/// </summary>
		/// <value><c>true</c> if beta; otherwise, <c>false</c>.</value>
		[DataMember()]
		public bool Beta
		{ set { beta = value; } get { return beta; } }
	}
	
	/// <summary>
	/// Purchase receipt payload.
	/// </summary>
	[DataContract()]
	public class PurchaseInfo
	{
		/// <summary>
		/// None of these members is validated. Each stays null, or the enum default for PlatformID,
		/// until assigned.
		/// </summary>
		PlatformID platformID;
		string userID;
		string receipt;
		string productID;
		string userData;

		/// <summary>
		/// Gets or sets the platform identifier.
		/// </summary>
		/// <value>The platform identifier.</value>
		[DataMember()]
		public PlatformID PlatformID
		{ set { platformID = value; } get { return platformID; } }
		
		/// <summary>
		/// Gets or sets the user identifier.
		/// </summary>
		/// <value>The user identifier.</value>
		[DataMember()]
		public string UserID
		{ set { userID = value; } get { return userID; } }
		
		/// <summary>
		/// Gets or sets the receipt.
		/// </summary>
		/// <value>The receipt.</value>
		[DataMember()]
		public string Receipt
		{ set { receipt = value; } get { return receipt; } }
		
		/// <summary>
		/// Gets or sets the product identifier.
		/// </summary>
		/// <value>The product identifier.</value>
		[DataMember()]
		public string ProductID
		{ set { productID = value; } get { return productID; } }
		
		/// <summary>
		/// Gets or sets the user data.
		/// </summary>
		/// <value>The user data.</value>
		[DataMember()]
		public string UserData
		{ set { userData = value; } get { return userData; } }
	}
	
	/// <summary>
	/// Purchase registration result.
	/// </summary>
	[DataContract()]
	public class PurchaseRegistrationResult
	{
		PurchaseRegistrationResponseCode responseCode;

		/// <summary>
		/// Gets the response.
		/// </summary>
		[DataMember()]
		public PurchaseRegistrationResponseCode ResponseCode
		{
			set
			{
				// Accepted codes run from UnknownError through ReceiptValidationError; any other
				// value throws.
				// DataContractSerializer assigns through this setter, so such a code in a received
				// payload makes deserialization fail instead of being stored.
				if ((value > PurchaseRegistrationResponseCode.ReceiptValidationError) || (value < PurchaseRegistrationResponseCode.UnknownError))
				{
					throw new ArgumentException("Invalid code");
				}

				this.responseCode = value;
			}
			get
			{
				return this.responseCode;
			}
		}
	}
	
	/// <summary>
	/// Purchases registration request.
	/// </summary>
	[DataContract()]
	public class PurchasesRegistrationRequest
	{
		PurchaseInfo[] purchases;

		/// <summary>
		/// Gets or sets the purchases.
		/// </summary>
		[DataMember()]
		public PurchaseInfo[] Purchases
		{
			set
			{
				// An empty array is rejected like null, both with ArgumentNullException, so once
				// assigned the request holds at least one purchase. The getter returns null until
				// then.
				if ((value == null) || (value.Length == 0))
				{
					throw new ArgumentNullException("Purchases");
				}
				this.purchases = value;
			}
			get
			{
				return this.purchases;
			}
		}
	}
	
	/// <summary>
	/// Configuration keyvalue.
	/// </summary>
	[DataContract()]
	public class ConfigurationKeyValuePair
	{
        /// <summary>
        /// The checks below run only when a value is assigned. A new pair, or a deserialized one
        /// whose payload omits a member, still returns null from that getter.
        /// </summary>
        string key;
        string value;

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>The key.</value>
        [DataMember()]
        public string Key
        {
            set
            {
                // Null and empty keys are both rejected, while Value accepts an empty string and
                // rejects only null.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException();
                }
                this.key = value;
            }
            get
            {
                return this.key;
            }
        }
        
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        [DataMember()]
        public string Value
        {
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }

                this.value = value;
            }
            get
            {
                return this.value;
            }
        }
	}
	
	/// <summary>
	/// Global configuration.
	/// </summary>
	[DataContract()]
	public class GlobalConfiguration
	{
		ConfigurationKeyValuePair[] configuration;
		/// <summary>
		/// IsValid has no DataMember attribute, so it is neither sent nor received. After
		/// deserialization it stays false until set locally.
		/// </summary>
		bool isValid;

		/// <summary>
		/// Gets or sets the configuration.
		/// </summary>
		[DataMember()]
		public ConfigurationKeyValuePair[] Configuration
		{
			set
			{
				// Only null is rejected; an empty array is accepted as a configuration with no
				// entries.
				if (value == null)
				{
					throw new ArgumentNullException("Configuration");
				}
				this.configuration = value;
			}
			get
			{
				return this.configuration;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Alvatec.InfiniteRunway.Cloud.GlobalConfiguration"/> is valid.
		/// </summary>
		/// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
		public bool IsValid
		{
			set
			{
				this.isValid = value;
			}
			get
			{
				return this.isValid;
			}
		}

		/// <summary>
		/// Returns the value of the first entry with the given key, or null when there is none.
		/// </summary>
		public string GetValue(string key)
		{
			if (this.configuration != null)
			{
				foreach (var pair in this.configuration)
				{
					if (pair.Key == key)
					{
						return pair.Value;
					}
				}
			}

			return null;
		}
	}
	
	/// <summary>
	/// Server entry.
	/// </summary>
	public class ServerEntry
	{
		/// <summary>
		/// Host rejects only null, so an empty host is accepted. Port is stored without a range
		/// check, so zero or negative values pass through.
		/// </summary>
		string host;
		int port;

		/// <summary>
		/// Gets or sets the host.
		/// </summary>
		/// <value>The host.</value>
		public string Host
		{
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				this.host = value;
			}
			get
			{
				return this.host;
			}
		}
		
		/// <summary>
		/// Gets or sets the port.
		/// </summary>
		/// <value>The port.</value>
		public int Port
		{
			set
			{
				this.port = value;
			}
			get
			{
				return this.port;
			}
		}
	}
	
	/// <summary>
	/// Weather station.
	/// </summary>
	[DataContract()]
	public class WeatherStation
	{
		string icao;
		string metar;
		/// <summary>
		/// Gets or sets the ICAO.
		/// </summary>
		/// <value>The ICAO.</value>
		[DataMember()]
		public string ICAO
		{
			set
			{
				// ICAO and Metar both reject null and empty strings with ArgumentNullException. An
				// empty string therefore reports as a null argument.
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException("ICAO");
				}
				this.icao = value;
			}
			get
			{
				return this.icao;
			}
		}
		
		/// <summary>
		/// Gets or sets the metar.
		/// </summary>
		/// <value>The metar.</value>
		[DataMember()]
		public string Metar
		{
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException("Metar");
				}
				this.metar = value;
			}
			get
			{
				return this.metar;
			}
		}
	}
	
	/// <summary>
	/// Weather settings.
	/// </summary>
	[DataContract()]
	public class WeatherSettings
	{
		string globalOverride;
		WeatherStation[] weatherStations;
		/// <summary>
		/// Gets or sets the global override.
		/// </summary>
		/// <value>The global override.</value>
		[DataMember()]
		public string GlobalOverride
		{
			set
			{
				// An empty override throws just like null. "No override" can only be expressed by
				// never assigning this, in which case the getter returns null.
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException("GlobalOverride");
				}
				this.globalOverride = value;
			}
			get
			{
				return this.globalOverride;
			}
		}
		
		/// <summary>
		/// Gets or sets the weather stations.
		/// </summary>
		/// <value>The weather stations.</value>
		[DataMember()]
		public WeatherStation[] WeatherStations
		{
			set
			{
				// Only null is rejected; an empty array means no per-station entries.
				if (value == null)
				{
					throw new ArgumentNullException("WeatherStations");
				}
				this.weatherStations = value;
			}
			get
			{
				return this.weatherStations;
			}
		}
	}
	
	/// <summary>
	/// Session configuration.
	/// </summary>
	[DataContract()]
	public class SessionConfiguration
	{
        /// <summary>
        /// PositionReportInterval is the only setter in this class with logic; it also drives
        /// PositionReportingEnabled. The list members start null rather than empty. Timeout,
        /// MTUWifi, MTUCellular, MinXP and GradeLevel accept any int, including zero and negatives.
        /// </summary>
        List<ATCRule> rules;
        List<AirspaceRule> airspaces;
        List<AircraftRule> airplanes;
        string description;
        bool enableReporting;
        List<ATCControllerRule> atcControllerRules;
        float minStanding;
        int minXP;
        string name;
        bool openATC;
        int timeout;
        int mtuWifi;
        int mtuCellular;
        bool allowMultiFrequencyOperations;
        int gradeLevel;
        WeatherSettings weatherSettings;
        string maxVersion;
        int positionReportInterval;
        string welcomeMessage;
        bool enableGateRestrictions;
        List<Alvatec.InfiniteRunway.ATC.ReportReason> reportReasons;

        /// <summary>
        /// Gets or sets the rules.
        /// </summary>
        /// <value>The rules.</value>
        [DataMember()]
        public List<ATCRule> Rules
        {
            set
            {
                this.rules = value;
            }
            get
            {
                return this.rules;
            }
        }
        
        /// <summary>
        /// Gets or sets the airspaces.
        /// </summary>
        /// <value>The airspaces.</value>
        [DataMember()]
        public List<AirspaceRule> Airspaces
        {
            set
            {
                this.airspaces = value;
            }
            get
            {
                return this.airspaces;
            }
        }
        
        /// <summary>
        /// Gets or sets the airplanes.
        /// </summary>
        /// <value>The airplanes.</value>
        [DataMember()]
        public List<AircraftRule> Airplanes
        {
            set
            {
                this.airplanes = value;
            }
            get
            {
                return this.airplanes;
            }
        }
        
        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        [DataMember()]
        public string Description
        {
            set
            {
                this.description = value;
            }
            get
            {
                return this.description;
            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Alvatec.InfiniteRunway.Cloud.SessionConfiguration"/> enable reporting.
        /// </summary>
        /// <value><c>true</c> if enable reporting; otherwise, <c>false</c>.</value>
        [DataMember()]
        public bool EnableReporting
        {
            set
            {
                this.enableReporting = value;
            }
            get
            {
                return this.enableReporting;
            }
        }
        
        /// <summary>
        /// Gets or sets the ATC controller rules.
        /// </summary>
        /// <value>The ATC controller rules.</value>
        [DataMember()]
        public List<ATCControllerRule> ATCControllerRules
        {
            set
            {
                this.atcControllerRules = value;
            }
            get
            {
                return this.atcControllerRules;
            }
        }
        
        /// <summary>
        /// Gets or sets the minimum standing.
        /// </summary>
        /// <value>The minimum standing.</value>
        [DataMember()]
        public float MinStanding
        {
            set
            {
                this.minStanding = value;
            }
            get
            {
                return this.minStanding;
            }
        }
        
        /// <summary>
        /// Gets or sets the minimum XP.
        /// </summary>
        /// <value>The minimum XP.</value>
        [DataMember()]
        public int MinXP
        {
            set
            {
                this.minXP = value;
            }
            get
            {
                return this.minXP;
            }
        }
        
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        [DataMember()]
        public string Name
        {
            set
            {
                this.name = value;
            }
            get
            {
                return this.name;
            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Alvatec.InfiniteRunway.Cloud.SessionConfiguration"/> open ATC.
        /// </summary>
        /// <value><c>true</c> if open ATC; otherwise, <c>false</c>.</value>
        [DataMember()]
        public bool OpenATC
        {
            set
            {
                this.openATC = value;
            }
            get
            {
                return this.openATC;
            }
        }
        
        /// <summary>
        /// Gets or sets the timeout.
        /// </summary>
        /// <value>The timeout.</value>
        [DataMember()]
        public int Timeout
        {
            set
            {
                this.timeout = value;
            }
            get
            {
                return this.timeout;
            }
        }
        
        /// <summary>
        /// Gets or sets the MTU on Wi-Fi.
        /// </summary>
        /// <value>The MTU on Wi-Fi.</value>
        [DataMember()]
        public int MTUWifi
        {
            set
            {
                this.mtuWifi = value;
            }
            get
            {
                return this.mtuWifi;
            }
        }
        
        /// <summary>
        /// Gets or sets the MTU on cellular.
        /// </summary>
        /// <value>The MTU on cellular.</value>
        [DataMember()]
        public int MTUCellular
        {
            set
            {
                this.mtuCellular = value;
            }
            get
            {
                return this.mtuCellular;
            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Alvatec.InfiniteRunway.Cloud.SessionConfiguration"/> allow multi frequency operations.
        /// </summary>
        /// <value><c>true</c> if allow multi frequency operations; otherwise, <c>false</c>.</value>
        [DataMember()]
        public bool AllowMultiFrequencyOperations
        {
            set
            {
                this.allowMultiFrequencyOperations = value;
            }
            get
            {
                return this.allowMultiFrequencyOperations;
            }
        }
        
        /// <summary>
        /// Gets or sets the grade level.
        /// </summary>
        /// <value>The grade level.</value>
        [DataMember()]
        public int GradeLevel
        {
            set
            {
                this.gradeLevel = value;
            }
            get
            {
                return this.gradeLevel;
            }
        }
        
        /// <summary>
        /// This is set only by the PositionReportInterval setter and carries no DataMember
        /// attribute, so it is never read from the payload. If the interval is absent from a
        /// payload, that setter never runs and this stays false.
        /// </summary>
        public bool PositionReportingEnabled { get; private set; }

        /// <summary>
        /// Gets or sets the weather settings.
        /// </summary>
        /// <value>The weather settings.</value>
        [DataMember()]
        public WeatherSettings WeatherSettings
        {
            set
            {
                this.weatherSettings = value;
            }
            get
            {
                return this.weatherSettings;
            }
        }

        /// <summary>
        /// Gets or sets the maximum version.
        /// </summary>
        /// <value>The maximum version.</value>
        [DataMember()]
        public string MaxVersion
        {
            set
            {
                this.maxVersion = value;
            }
            get
            {
                return this.maxVersion;
            }
        }
        
        /// <summary>
        /// Gets or sets the position report interval.
        /// </summary>
        /// <value>The position report interval.</value>
        [DataMember()]
        public int PositionReportInterval
        {
            set
            {
                this.positionReportInterval = value;
                // The interval is stored before the check, so a zero or negative value is still
                // kept and returned by the getter while reporting is switched off. For example, 5
                // enables reporting and 0 or -1 disables it.
                if (this.positionReportInterval <= 0)
                {
                    this.PositionReportingEnabled = false;
                    return;
                }
                this.PositionReportingEnabled = true;
            }
            get
            {
                return this.positionReportInterval;
            }
        }
        
        /// <summary>
        /// Gets or sets the welcome message.
        /// </summary>
        /// <value>The welcome message.</value>
        [DataMember()]
        public string WelcomeMessage
        {
            set
            {
                this.welcomeMessage = value;
            }
            get
            {
                return this.welcomeMessage;
            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Alvatec.InfiniteRunway.Cloud.SessionConfiguration"/> enable gate restrictions.
        /// </summary>
        /// <value><c>true</c> if enable gate restrictions; otherwise, <c>false</c>.</value>
        [DataMember()]
        public bool EnableGateRestrictions
        {
            set
            {
                this.enableGateRestrictions = value;
            }
            get
            {
                return this.enableGateRestrictions;
            }
        }

        /// <summary>
        /// Gets or sets the report reasons.
        /// </summary>
        /// <value>The report reasons.</value>
        [DataMember()]
        public List<Alvatec.InfiniteRunway.ATC.ReportReason> ReportReasons
        {
            set
            {
                this.reportReasons = value;
            }
            get
            {
                return this.reportReasons;
            }
        }
	}
}
