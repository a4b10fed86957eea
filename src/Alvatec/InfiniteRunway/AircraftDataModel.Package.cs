using System;
using System.Linq;
using System.Runtime.Serialization;

using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// An aircraft built from its installed package.
    /// </summary>
    public partial class AircraftDataModel
    {
        /// <summary>
        /// Every value is copied from the package and its configuration, so a null name, path or
        /// description in the manifest throws from the matching setter. The caller adds the liveries.
        /// </summary>
        public AircraftDataModel(Package airplanePackage, ConfigurationPackage configuration) {
            this.PackageManifest = airplanePackage;
            this.ConfigurationPackage = configuration;
            // The package is stored first because every later line reads from it.
            this.ID = this.packageManifest.ID;
            this.Path = this.packageManifest.Path;
            this.Name = this.packageManifest.Name;
            this.ShortName = configuration.ShortName;
            this.Manufacturer = configuration.Manufacturer;
            // The exact, case-sensitive manufacturer string marks a soft rework; this line needs
            // the Manufacturer assignment above it.
            this.IsSoftRework = this.manufacturer.Equals("Alvatec.FSDeveloper");
            this.Description = this.packageManifest.Description;
            this.Class = configuration.Class;
            this.IsProOnly = configuration.IsProOnly;
        }

        /// <summary>
        /// The configuration its installed configuration package holds, AircraftConfiguration.json in the
        /// aircraft's folder; none without a configuration package, or until that package is installed.
        /// </summary>
        private AircraftConfiguration ReadConfiguration() {
            if (this.configurationPackage == null)
                return null;
            string file = FileSystem.FixPathForPlatform(System.IO.Path.Combine(FileSystem.ContentRoot, this.path, "AircraftConfiguration") + ".json");
            return FileSystem.FileExists(file) ? Serializer.DeserializeJsonFromFile<AircraftConfiguration>(file) : null;
        }

        /// <summary>
        /// False when the model was built without a package, for example by deserialization.
        /// </summary>
        public bool Purchased => this.packageManifest != null && this.packageManifest.Purchased;
    }
}
