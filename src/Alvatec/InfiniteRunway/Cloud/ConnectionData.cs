/*
 * Data contracts carry cloud records for users, purchases, logbook flights and per-user
 * statistics. Most members are write-only setters that store into private fields, and the
 * DataMember names fix the serialized keys. UserDetails.UpdateGroups turns the raw group strings
 * and the admin, moderator and controller flags into controller-rating bits and role names. Groups
 * and those flags must therefore be set before it is called. PilotStats keeps a flight time given
 * in seconds alongside the same value as a TimeSpan.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;

using Alvatec.Framework;
using System.IO.Compression;
using Alvatec.InfiniteRunway.Persistent_Data.Cloud;
using Alvatec.InfiniteRunway.UI;

namespace Alvatec.InfiniteRunway.Cloud
{
	/// <summary>
	/// Id carries no DataMember, so a data contract serializer skips it, and only the four marked
	/// properties travel.
	/// </summary>
	[DataContract]
	public class User
	{
		string id;
		string loginID;
		string displayName;
		string callSign;
		short status;

		public string Id { set { id = value; } }

		[DataMember(Name = "LoginID")]
		public string LoginID { set { loginID = value; } }

		[DataMember(Name = "DisplayName")]
		public string DisplayName { set { displayName = value; } }

		[DataMember(Name = "CallSign")]
		public string CallSign { set { callSign = value; } }

		[DataMember(Name = "Status")]
		public short Status { set { status = value; } }
	}
	/// <summary>
	/// The contract name is "Purchases", while each property maps to the key given in its
	/// attribute, such as "ProductID".
	/// </summary>
	[DataContract(Name="Purchases")]
	public class Purchase
	{
		string id;
		string receipt;
		DateTime purchaseTime;
		DateTime expirationTime;
		string productId;
		string userId;
		string platform;

		[DataMember(Name="Id")]
		public string Id { set { id = value; } }
		[DataMember(Name="Receipt")]
		public string Receipt { set { receipt = value; } }
		[DataMember(Name="PurchaseTime")]
		public DateTime PurchaseTime { set { purchaseTime = value; } }
		[DataMember(Name="ExpirationTime")]
		public DateTime ExpirationTime { set { expirationTime = value; } }
		[DataMember(Name="ProductID")]
		public string ProductID { set { productId = value; } }
		[DataMember(Name="UserID")]
		public string UserID { set { userId = value; } }
		[DataMember(Name="Platform")]
		public string Platform { set { platform = value; } }
	}
	/// <summary>
	/// Unlike its neighbours, this type has no DataContract attribute, so the DataMember rules here
	/// do not apply to it.
	/// </summary>
	public class LogbookEntry
	{
		string id;
		DateTime date;
		Guid aircraftId;
		double dayTime;
		double nightTime;
		double totalTime;
		string originAirport;
		string destinationAirport;
		int landingCount;
		int crashCount;
		string userId;

		public string Id { set { id = value; } }

		public DateTime Date { get { return date; } set { date = value; } }

		public Guid AircraftID { get { return aircraftId; } set { aircraftId = value; } }

		public double DayTime { get { return dayTime; } set { dayTime = value; } }

		public double NightTime { get { return nightTime; } set { nightTime = value; } }

		public double TotalTime { get { return totalTime; } set { totalTime = value; } }

		public string OriginAirport { get { return originAirport; } set { originAirport = value; } }

		public string DestinationAirport { get { return destinationAirport; } set { destinationAirport = value; } }

		/// <summary>
		/// The older logbook's names of the aircraft and the airports.
		/// </summary>
		public Guid AirplaneID => aircraftId;

		/// <summary>
		/// These aliases read the same fields that OriginAirport and DestinationAirport write.
		/// </summary>
		public string AirportFrom => originAirport;

		public string AirportTo => destinationAirport;

		public int LandingCount { get { return landingCount; } set { landingCount = value; } }

		public int CrashCount { set { crashCount = value; } }

		public string UserID { get { return userId; } set { userId = value; } }

		/// <summary>
		/// The flight as the online logbook has it; null for a flight only logged here.
		/// </summary>
		public object ApiFlightInfo { get; set; }

		/// <summary>
		/// This reads the same field as Date, so setting Date also changes this value.
		/// </summary>
		public DateTime ActualArrivalDateTime { get { return date; } }
	}

	[DataContract]
	public class UserDetails
	{
		string userId;

		int onlineFlights;
		int violations;
		/// <summary>
		/// The public field and the LastFlight setter both hold the raw tick count.
		/// </summary>
		public long lastFlight;
		float skills;
		float standing;
		int landingCount;
		float flightTime;

		string name;
		protected int rank = 0;
		string rankString;

		string rolesString;
		string[] groups;

		int atcActions;
		int atcRating;
		float atcUserRatings;

		PilotStats pilotStats;

		bool isAdmin = false;
		bool isModerator = false;
		bool isController = false;

		[DataMember]
		public string UserID { set { userId = value; } }

		[DataMember]
		public int OnlineFlights { set { onlineFlights = value; } }

		[DataMember]
		public int Violations { set { violations = value; } }

		/// <summary>
		/// The long is read as DateTime ticks, in 100-nanosecond units from 0001-01-01. A negative
		/// value, or one above DateTime.MaxValue.Ticks, makes the DateTime constructor throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		[DataMember]
		public long LastFlight { set { lastFlight = value; LastFlightDate = new DateTime(value); } }

		public DateTime LastFlightDate { set; private get; }

		[DataMember]
		public float Skills { set { skills = value; } }

		[DataMember]
		public float Standing { set { standing = value; } }

		[DataMember]
		public int LandingCount { get { return landingCount; } set { landingCount = value; } }

		[DataMember]
		public float FlightTime { set { flightTime = value; } }

		[DataMember]
		public string Name { set { name = value; } }
		/// <summary>
		/// Rank is protected, yet it is still a data member, because data contract serialization
		/// also reads non-public members marked DataMember.
		/// </summary>
		[DataMember]
		protected int Rank { set { rank = value; } }
		/// <summary>
		/// RankString has no DataMember and is filled only through its setter.
		/// </summary>
		public string RankString { set { rankString = value; } }
		[DataMember]
		public string RolesString { set { rolesString = value; } }
		[DataMember]
		public string[] Groups { set { groups = value; } }
		[DataMember]
		public int ATCActions { set { atcActions = value; } }
		[DataMember]
		public int ATCRating { set { atcRating = value; } }
		[DataMember]
		public float ATCUserRatings { set { atcUserRatings = value; } }

		[DataMember]
		public PilotStats PilotStats
		{
			set { pilotStats = value; }
		}

		public bool IsAdmin
		{
			set
			{
				isAdmin = value;
			}
		}
		public bool IsModerator
		{
			set
			{
				isModerator = value;
			}
		}
		public bool IsController
		{
			set
			{
				isController = value;
			}
		}

		/// <summary>
		/// With groups null, atcRating resets to 0 and the role flags are ignored. Otherwise the
		/// bits are OR-ed onto whatever ATCRating already set. For example, "7;Alvatec
		/// Controllers;x" together with "2;alvatec trainers;y" yields 0x0011.
		/// </summary>
		public void UpdateGroups()
		{
			if (groups == null)
			{
				atcRating = 0;
				return;
			}
			foreach (var group in groups)
			{
				var parts = group.Split(';');
				// An entry needs at least three ';'-separated parts, and only the second part is
				// compared, after lower-casing.
				if (parts.Length < 3) continue;
				var groupName = parts[1].ToLower();
				if (groupName == "alvatec controllers") atcRating |= 0x0001;
				if (groupName == "alvatec trainers") atcRating |= 0x0010;
			}

			// For an admin, the whole array is replaced by the two role names, which discards
			// every earlier entry. The moderator branch runs only for non-admins, and it appends
			// its name at most once.
			if (isAdmin)
			{
				groups = new string[2]{ "Alvatec.Admin", "Alvatec.Moderator" };
			}
			else if (isModerator)
			{
				if (!groups.Contains("Alvatec.Moderator"))
				{
					Array.Resize<string>(ref groups, groups.Length + 1);
					groups[groups.Length - 1] = "Alvatec.Moderator";
				}
			}
			if (isController)
			{
				// Contains here is LINQ's exact, case-sensitive match. The check runs after the
				// admin step, so an admin who is also a controller ends up with three entries.
				bool value = groups.Contains("Alvatec.Controller") || groups.Contains("Alvatec.Trainer");

				if (!value)
				{
					Array.Resize<string>(ref groups, groups.Length + 1);
					groups[groups.Length - 1] = "Alvatec.Controller";
				}
			}
		}
	}

	[DataContract]
	public class PilotStats
	{
		int totalXP;
		int totalFlightTime;
		TimeSpan totalTime;

		GradeConfiguration gradeDetails;

		ReportEntry[] reports;
		ViolationEntry[] violations;

		[DataMember]
		public int TotalXP
		{
			set
			{
				totalXP = value;
			}
		}
		[DataMember]
		public int TotalFlightTime
		{
			// The value is taken as seconds. For example, 5400 gives a totalTime of 1 hour 30
			// minutes.
			set {
				totalFlightTime = value;
				totalTime = TimeSpan.FromSeconds(totalFlightTime);
			}
		}

		public TimeSpan TotalTime
		{
			set
			{
			}
		}

		[DataMember]
		public GradeConfiguration GradeDetails
		{
			set
			{
				gradeDetails = value;
			}
		}

		/// <summary>
		/// Reports and Violations can be read publicly, but only code in the same assembly can
		/// assign them.
		/// </summary>
		[DataMember]
		public ReportEntry[] Reports
		{
			get
			{
				return reports;
			}
			internal set
			{
				reports = value;
			}
		}

		[DataMember]
		public ViolationEntry[] Violations
		{
			get
			{
				return violations;
			}
			internal set
			{
				violations = value;
			}
		}
	}
}
