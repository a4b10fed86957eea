using System;
using System.Linq;
using System.Runtime.Serialization;

using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// An aircraft built from its installed package.
    /// </summary>
    public partial class AircraftDataModel
    {
        /// <summary>
        /// Every value is copied from the package, so a null name, path, description or livery list
        /// in the manifest throws from the matching setter.
        /// </summary>
        public AircraftDataModel(Package airplanePackage, ConfigurationPackage configuration) {
            this.PackageManifest = airplanePackage;
            this.ConfigurationPackage = configuration;
            // The package is stored first because every later line reads from it.
            this.ID = this.packageManifest.ID;
            this.Path = this.packageManifest.DirectoryPath;
            this.Name = this.packageManifest.Name;
            this.ShortName = this.packageManifest.ShortName;
            this.Manufacturer = this.packageManifest.Manufacturer;
            // The exact, case-sensitive manufacturer string marks a soft rework; this line needs
            // the Manufacturer assignment above it.
            this.IsSoftRework = this.manufacturer.Equals("Alvatec.FSDeveloper");
            this.Description = this.packageManifest.Description;
            this.Class = this.packageManifest.PerformanceClass;
            // Livery entries are built once here and do not follow later changes to the manifest.
            this.Liveries = this.packageManifest.LiveryTextures.Select(l => new LiveryDefinition(l)).ToArray();
            this.IsProOnly = this.packageManifest.IsProOnly;
        }

        /// <summary>
        /// False when the model was built without a package, for example by deserialization.
        /// </summary>
        public bool Purchased => this.packageManifest != null && this.packageManifest.Purchased;
    }
}
