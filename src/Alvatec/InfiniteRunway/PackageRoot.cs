/*
 * Describes manifest packages as a base Package, holding ID, version, files and dependency IDs,
 * with subclasses for aircraft configurations and liveries that add their own fields. Members
 * marked IgnoreDataMember, such as Dependencies, Model and ConfigurationPackage, are left out of
 * serialization and hold object references where the serialized members hold GUIDs.
 * ConfigurationPackage converts its release date to and from a month/day/year string.
 * AircraftPackage does not derive from Package and carries only IDs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
	public class Package
	{
		public Guid ID
		{
			get;
			set;
		}
		public PackageType Type
		{
			get;
			set;
		}
		public int Version
		{
			get;
			set;
		}
		public string Path
		{
			get;
			set;
		}
		public string Name
		{
			get;
			set;
		}
		public string Description
		{
			get;
			set;
		}
		/// <summary>
		/// Whether the player owns the package; the manifest says so.
		/// </summary>
		public bool Purchased
		{
			get;
			set;
		}
		public int Size
		{
			get;
			set;
		}
		public string[] Files
		{
			get;
			set;
		}
		public Guid[] DependencyIDs
		{
			get;
			set;
		}
		/// <summary>
		/// Not serialized. It starts as the empty list made by the constructor, and nothing in this
		/// class fills it from DependencyIDs.
		/// </summary>
		[IgnoreDataMember]
		public List<Package> Dependencies
		{
			get;
			set;
		}
		public PackageManifestStatus Status
		{
			get;
			internal set;
		}
		[IgnoreDataMember]
		public bool Local
		{
			get;
			internal set;
		}
		public Package()
		{
			Dependencies = new List<Package>();
		}
		/// <summary>
		/// Example: Name "A" and Version 3 give "A (3) - " followed by Type and Status, each
		/// printed through string.Format.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0} ({1}) - {2} - {3}", new object[]
			{
				Name,
				Version,
				Type,
				Status
			});
		}
	}
	public class ConfigurationPackage : Package
	{
		/// <summary>
		/// Set to true by every assignment to ReleaseDateString, even when none of the patterns
		/// parses.
		/// </summary>
		private bool dateSet;
		public string ShortName
		{
			get;
			set;
		}
		public string Manufacturer
		{
			get;
			set;
		}
		public bool IsProOnly
		{
			get;
			set;
		}
		public bool IsFree
		{
			get;
			set;
		}
		public AircraftClass Class
		{
			get;
			set;
		}
		public string TypeDesignator
		{
			get;
			set;
		}
		public Guid DefaultLiveryID
		{
			get;
			set;
		}
		public Category Category
		{
			get;
			set;
		}
		[IgnoreDataMember]
		public DateTime ReleaseDate
		{
			get;
			set;
		}
		/// <summary>
		/// Serialized form of ReleaseDate, which is itself ignored. The getter pads month and day
		/// to two digits and the year to four, so month 3 and day 5 give "03/05/" followed by the
		/// year.
		/// </summary>
		public string ReleaseDateString
		{
			get
			{
				return string.Format("{0:00}/{1:00}/{2:0000}", ReleaseDate.Month, ReleaseDate.Day, ReleaseDate.Year);
			}
			set
			{
				CultureInfo invariantCulture = CultureInfo.InvariantCulture;
				dateSet = true;
				// Only an initial value: each TryParseExact overwrites it through out, and a
				// failed parse never reaches ReleaseDate.
				DateTime dateTime = DateTime.Now;
				// Four patterns covering one- and two-digit month and day are tried in turn, and
				// the first match wins. If none match, ReleaseDate keeps its previous value, which
				// is default(DateTime) when it was never set.
				if (DateTime.TryParseExact(value, "MM/dd/yyyy", invariantCulture, DateTimeStyles.AdjustToUniversal, out dateTime))
				{
					ReleaseDate = dateTime;
					return;
				}
				if (DateTime.TryParseExact(value, "MM/d/yyyy", invariantCulture, DateTimeStyles.AdjustToUniversal, out dateTime))
				{
					ReleaseDate = dateTime;
					return;
				}
				if (DateTime.TryParseExact(value, "M/d/yyyy", invariantCulture, DateTimeStyles.AdjustToUniversal, out dateTime))
				{
					ReleaseDate = dateTime;
					return;
				}
				if (DateTime.TryParseExact(value, "M/dd/yyyy", invariantCulture, DateTimeStyles.AdjustToUniversal, out dateTime))
				{
					ReleaseDate = dateTime;
				}
			}
		}
		public float WingSpan
		{
			get;
			set;
		}
		/// <summary>
		/// Hides Package.Local instead of overriding it, so a ConfigurationPackage seen through a
		/// Package reference reports the base property's value.
		/// </summary>
		public bool Local
		{
			get;
			internal set;
		}
	}
	public class LiveryPackage : Package
	{
		public string[] VisibleGroups
		{
			get;
			set;
		}
		public string[] AnimationGroups
		{
			get;
			set;
		}
		public Guid ModelID
		{
			get;
			set;
		}
		public bool AerialRefueling
		{
			get;
			set;
		}
		public bool AerialRefuelingTanker
		{
			get;
			set;
		}
		public bool IsDefault
		{
			get;
			set;
		}
		public string TexturePrefix
		{
			get;
			set;
		}
		public string VariationPrefix
		{
			get;
			set;
		}
		public bool IsProOnly
		{
			get;
			set;
		}
		/// <summary>
		/// Not serialized; holds the object for ModelID and is assigned outside this class.
		/// </summary>
		[IgnoreDataMember]
		public Package Model
		{
			get;
			set;
		}
		[IgnoreDataMember]
		public ConfigurationPackage ConfigurationPackage
		{
			get;
			set;
		}
	}
	/// <summary>
	/// Unlike the other package types, this one does not derive from Package and carries only the
	/// ID, model ID and dependency IDs.
	/// </summary>
	public class AircraftPackage
	{
		public Guid ID
		{
			get;
			set;
		}
		public Guid ModelID
		{
			get;
			set;
		}
		public Guid[] DependencyIDs
		{
			get;
			set;
		}
	}
}
