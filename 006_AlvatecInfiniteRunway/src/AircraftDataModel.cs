using System;
using System.Linq;
using System.Runtime.Serialization;

using Alvatec.InfiniteRunway.Core;
using Alvatec.InfiniteRunway.Ui.Metal;

namespace Alvatec.InfiniteRunway {
    /// <summary>
    /// Model for one installed aircraft package; reference setters reject null with
    /// ArgumentNullException.
    /// </summary>
    public class AircraftDataModel {
        private AircraftConfiguration configuration;
        private string path;
        private string name;
        private string shortName;
        private string manufacturer;
        private bool isSoftRework;
        private LiveryDefinition[] liveries;
        private Package packageManifest;
        private ConfigurationPackage configurationPackage;
        private string description;
        private AircraftClass pClass;
        private bool isUsingUberInCockpit;
        private bool isUsingUberOutside;
        private bool disableEmissiveMapDuringDay;
        private string aircraftTypeDesignator;
        private bool isProOnly;

        /// <summary>
        /// Left out of data-contract serialization; the same holds for the package properties
        /// below.
        /// </summary>
        [IgnoreDataMember]
        public AircraftConfiguration Configuration {
            set {
                this.configuration = value ?? throw new ArgumentNullException(nameof(value));
            }
        }
        public string Path {
            set {
                this.path = value ?? throw new ArgumentNullException(nameof(value));
            }
        }
        public string Name {
            set {
                this.name = value ?? throw new ArgumentNullException(nameof(value));
            }
        }
        public Guid ID { set; get; }

        public string ShortName {
            set {
                this.shortName = value ?? throw new ArgumentNullException(nameof(value));
            }
        }
        public string Manufacturer {
            set {
                this.manufacturer = value ?? throw new ArgumentNullException(nameof(value));
            }
        }
        public bool IsSoftRework {
            set {
                this.isSoftRework = value;
            }
        }
        public LiveryDefinition[] Liveries {
            set {
                this.liveries = value ?? throw new ArgumentNullException(nameof(value));
            }
        }
        [IgnoreDataMember]
        public Package PackageManifest {
            set {
                this.packageManifest = value ?? throw new ArgumentNullException(nameof(value));
            }
        }
        [IgnoreDataMember]
        public ConfigurationPackage ConfigurationPackage {
            set {
                this.configurationPackage = value ?? throw new ArgumentNullException(nameof(value));
            }
        }

        public AircraftDataModel() { }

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

        public string Description {
            set {
                this.description = value ?? throw new ArgumentNullException(nameof(value));
            }
        }
        public AircraftClass Class {
            set {
                this.pClass = value;
            }
        }
        [Obsolete]
        public bool IsUsingUberInCockpit {
            set {
                this.isUsingUberInCockpit = value;
            }
        }
        [Obsolete]
        public bool IsUsingUberOutside {
            set {
                this.isUsingUberOutside = value;
            }
        }
        [Obsolete]
        public bool DisableEmissiveMapDuringDay {
            set {
                this.disableEmissiveMapDuringDay = value;
            }
        }

        public string AircraftTypeDesignator {
            set {
                this.aircraftTypeDesignator = value ?? throw new ArgumentNullException(nameof(value));
            }
        }
        public bool IsProOnly {
            set {
                this.isProOnly = value;
            }
        }
        /// <summary>
        /// False when the model was built without a package, for example by deserialization.
        /// </summary>
        public bool Purchased => this.packageManifest != null && this.packageManifest.Purchased;
    }
}
