/*
 * Data holders for packages. A base Package holds the ID, type, version, path, file list and
 * dependency IDs, and subclasses add aircraft configuration and livery details. Members marked
 * IgnoreDataMember are left out by serializers that honour that attribute: the Dependencies list,
 * Local, ReleaseDate, Model and ConfigurationPackage. Only IDs and plain values are stored, and
 * those object links keep their defaults after loading until something assigns them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace Alvatec.InfiniteRunway
{
public class Package
{
        /// <summary>
        /// Identifies the package; DependencyIDs and LiveryPackage.ModelID refer to packages by
        /// this value.
        /// </summary>
        public Guid ID { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        PackageType type;
        public PackageType Type {
            get { return type; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { type = value; }
        }

        int version;
        public int Version {
            get { return version; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { version = value; }
        }

        string path;
        public string Path {
            get { return path; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { path = value; }
        }

        string name;
        public string Name {
            get { return name; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { name = value; }
        }

        int size;
        public int Size {
            get { return size; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { size = value; }
        }

        /// <summary>
        /// The getter hands out the stored array itself, so changes a caller makes to it change
        /// this package.
        /// </summary>
        string[] files;
        public string[] Files {
            get { return files; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { files = value; }
        }

		/// <summary>
		/// Stored dependency references; Dependencies holds the matching Package objects and is not
		/// serialized.
		/// </summary>
		public Guid[] DependencyIDs { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

		[IgnoreDataMemberAttribute]
		public List<Package> Dependencies {
            get { return dependencies; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { dependencies = value; }
        }

		List<Package> dependencies;

        PackageManifestStatus status;
        /// <summary>
        /// Status and Local have internal setters, so only code in this assembly changes them.
        /// </summary>
        public PackageManifestStatus Status
        {
            get { return status; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal set { status = value; }
        }

        bool local;
        [IgnoreDataMemberAttribute]
        public bool Local
        {
            get { return local; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal set { local = value; }
        }
    }

	/// <summary>
	/// Adds naming, manufacturer, class, category, access flags, wingspan and a default livery
	/// reference to a Package.
	/// </summary>
	public class ConfigurationPackage : Package
	{
        string shortName;
        public string ShortName {
            get { return shortName; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { shortName = value; }
        }


        string manufacturer;
        public string Manufacturer {
            get { return manufacturer; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { manufacturer = value; }
        }


        bool isproOnly;
        public bool IsProOnly {
            get { return isproOnly; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { isproOnly = value; }
        }
        bool isFree;
        public bool IsFree {
            get { return isFree; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { isFree = value; }
        }

        AircraftClass aircraftClass;
        public AircraftClass Class{
            get { return aircraftClass; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { aircraftClass = value; }
        }

        string typeDesignator;
        public string TypeDesignator{
            get { return typeDesignator; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { typeDesignator = value; }
        }


        /// <summary>
        /// Refers to a livery package by its ID; it is Guid.Empty until set.
        /// </summary>
        Guid defaultLiveryID;
        public Guid DefaultLiveryID {
            get { return defaultLiveryID; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { defaultLiveryID = value; }
        }

        Category category;
        public Category Category {
            get { return category; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { category = value; }
        }

        bool dateSet;
        /// <summary>
        /// ReleaseDate is not serialized; ReleaseDateString is the stored form, and this class does
        /// no conversion between them.
        /// </summary>
        [IgnoreDataMemberAttribute]
        public DateTime ReleaseDate{ get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        string releaseDate;
        public string ReleaseDateString {
            get { return releaseDate; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { releaseDate = value; }
        }

        float wingSpan;
        public float WingSpan {
            get { return wingSpan; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { wingSpan = value; }
        }

        /// <summary>
        /// Hides Package.Local: code holding a ConfigurationPackage reference reads this field,
        /// code holding a Package reference reads the base one, and the two are set separately.
        /// </summary>
        bool local;
        public bool Local
        {
            get { return local; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal set { local = value; }
        }
    }

    /// <summary>
    /// A livery: lists the groups it shows and animates, links to its model through ModelID, and
    /// carries refuelling and access flags.
    /// </summary>
    public class LiveryPackage : Package
    {
        /// <summary>
        /// Group names as stored; null until assigned.
        /// </summary>
        string[] visibleGroups;
        public string[] VisibleGroups{
            get { return visibleGroups; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { visibleGroups = value; }
        }

        string[] animationGroups;
        public string[] AnimationGroups{
            get { return animationGroups; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { animationGroups = value; }
        }


        /// <summary>
        /// Stored link to the model package; Model holds the resolved object and is not serialized.
        /// </summary>
        Guid modelID;
        public Guid ModelID{
            get { return modelID; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { modelID = value; }
        }

        bool aerialRefueling;
        public bool AerialRefueling{
            get { return aerialRefueling; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { aerialRefueling = value; }
        }

        bool aerialRefuelingTanker;
        public bool AerialRefuelingTanker{
            get { return aerialRefuelingTanker; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { aerialRefuelingTanker = value; }
        }
        bool isproOnly;
        public bool IsProOnly{
            get { return isproOnly; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { isproOnly = value; }
        }

        

		[IgnoreDataMemberAttribute]
		public Package Model { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }


		/// <summary>
		/// Runtime link to a configuration package; not serialized.
		/// </summary>
		[IgnoreDataMemberAttribute]
		public ConfigurationPackage ConfigurationPackage { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }
    }

	/// <summary>
	/// A standalone record, not a Package subclass, with only an ID, a model ID and dependency IDs,
	/// so Package members and casts do not apply to it.
	/// </summary>
	public class AircraftPackage
	{
        public Guid ID { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }
        public Guid ModelID { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }
        public Guid[] DependencyIDs { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }
	}
}
