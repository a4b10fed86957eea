using System;

using Microsoft.Xna.Framework;

using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway.Utils
{
    /// <summary>
    /// Represents an available downloadable package manifest.
    /// </summary>
    [DataContract]
    public class PackagesManifest
    {
        /// <summary>
        /// Gets or sets the last time the packages were updated.
        /// </summary>
        /// <value>
        /// The last time the packages were updated.
        /// </value>
        [DataMember]
        public DateTime UpdatedTime
        {
            // Parsed from the manifest's JSON without an explicit member name, so the key must
            // match the property name.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        /// <summary>
        /// Gets or sets the packages.
        /// </summary>
        /// <value>
        /// The packages.
        /// </value>
        [DataMember]
        public PackageManifest[] Packages
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
    }
    /// <summary>
    /// Represets a manifest describing an available downloadable package.
    /// </summary>
    [DataContract]
    public class PackageManifest
    {
        /// <summary>
        /// The pending package downloads
        /// </summary>
        public int PendingPackageDownloads;
        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        [DataMember]
        public PackageType Type
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        /// <summary>
        /// Installed version of the package.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        [DataMember]
        public Version Version
        {
            // This is the installed version. Comparing it with MinSupportedVersion is done outside
            // this class.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        /// <summary>
        /// Minimum supported version
        /// </summary>
        /// <value>
        /// The minimum supported version.
        /// </value>
        [DataMember]
        public Version MinSupportedVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        /// <summary>
        /// Gets or sets the destination.
        /// </summary>
        /// <value>
        /// The destination.
        /// </value>
        [DataMember]
        public string Destination
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        /// <summary>
        /// Gets or sets the package ID.
        /// </summary>
        /// <value>
        /// The package ID.
        /// </value>
        [DataMember]
        public Guid PackageID
        {
            // Dependencies refer to other packages by this ID, so it must stay stable across
            // manifest updates.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        /// <summary>
        /// Friendly name of the package.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [DataMember]
        public string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        /// <summary>
        /// Gets or sets the supported platforms.
        /// </summary>
        /// <value>
        /// The supported platforms.
        /// </value>
        [DataMember]
        public PlatformID[] SupportedPlatforms
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        /// <summary>
        /// Gets or sets the files.
        /// </summary>
        /// <value>
        /// The files.
        /// </value>
        [DataMember]
        public string[] Files
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        /// <summary>
        /// Gets or sets the dependencies.
        /// </summary>
        /// <value>
        /// The dependencies.
        /// </value>
        [DataMember]
        public Guid[] Dependencies
        {
            // Lists the PackageID values of other packages in the manifest.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        /// <summary>
        /// Gets or sets a value indicating whether [available].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [available]; otherwise, <c>false</c>.
        /// </value>
        public bool Available
        {
            // Available, UpdateAvailable, NotSupported and AllFilesAvailable are not DataMembers.
            // They come back false after deserialization until set again.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        /// <summary>
        /// Gets or sets a value indicating whether [update available].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [update available]; otherwise, <c>false</c>.
        /// </value>
        public bool UpdateAvailable
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="PackageManifest"/> is unsupported.
        /// </summary>
        /// <value>
        ///   <c>true</c> if unsupported; otherwise, <c>false</c>.
        /// </value>
        public bool NotSupported
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        /// <summary>
        /// Gets or sets a value indicating whether [all files are available].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [all files are available]; otherwise, <c>false</c>.
        /// </value>
        public bool AllFilesAvailable
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
    }
}
