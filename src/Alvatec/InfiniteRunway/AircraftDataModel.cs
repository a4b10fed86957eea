/*
 * Holds the data of one installed aircraft package: text fields, a livery array, package
 * references and several flags. The string, array and package setters throw on null, so once one
 * of them is set it stays non-null, while the bool flags are stored as given. Configuration is the
 * only lazy member: its getter fills the field from ReadConfiguration on first use and keeps the
 * result. Several flags have setters only, so their values cannot be read back through this part
 * of the class.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway {
    /// <summary>
    /// Model for one installed aircraft package; reference setters reject null with
    /// ArgumentNullException.
    /// </summary>
    public partial class AircraftDataModel {
        /// <summary>
        /// Stays null until Configuration is first read or assigned.
        /// </summary>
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
            get {
                // The ??= operator calls ReadConfiguration only while the field is null, so a
                // non-null result is reused on later reads. A null result is not kept, so the next
                // read calls ReadConfiguration again.
                return this.configuration ??= ReadConfiguration();
            }
            set {
                // Assigning replaces any cached value, and later reads return it without calling
                // ReadConfiguration. Null is refused here, so a reload cannot be forced by
                // clearing the property.
                this.configuration = value ?? throw new ArgumentNullException(nameof(value));
            }
        }
        public string Path {
            get {
                return this.path;
            }
            set {
                this.path = value ?? throw new ArgumentNullException(nameof(value));
            }
        }
        public string Name {
            get {
                return this.name;
            }
            set {
                this.name = value ?? throw new ArgumentNullException(nameof(value));
            }
        }
        /// <summary>
        /// Guid.Empty until assigned. AircraftManager.GetAircraftDataModelByID matches on this
        /// value, so if two models share an ID it returns whichever comes first in
        /// AircraftDataModels.
        /// </summary>
        public Guid ID { set; get; }

        public string ShortName {
            get {
                return this.shortName;
            }
            set {
                this.shortName = value ?? throw new ArgumentNullException(nameof(value));
            }
        }
        public string Manufacturer {
            get {
                return this.manufacturer;
            }
            set {
                this.manufacturer = value ?? throw new ArgumentNullException(nameof(value));
            }
        }
        /// <summary>
        /// Write-only: the value is kept in isSoftRework, but this property has no getter.
        /// </summary>
        public bool IsSoftRework {
            set {
                this.isSoftRework = value;
            }
        }
        public LiveryDefinition[] Liveries {
            get {
                return this.liveries;
            }
            set {
                // The array reference is stored as passed, so later changes to its elements are
                // visible through this getter.
                this.liveries = value ?? throw new ArgumentNullException(nameof(value));
            }
        }
        [IgnoreDataMember]
        public Package PackageManifest {
            get {
                return this.packageManifest;
            }
            set {
                this.packageManifest = value ?? throw new ArgumentNullException(nameof(value));
            }
        }
        [IgnoreDataMember]
        public ConfigurationPackage ConfigurationPackage {
            get {
                return this.configurationPackage;
            }
            set {
                this.configurationPackage = value ?? throw new ArgumentNullException(nameof(value));
            }
        }

        /// <summary>
        /// After construction every string, array and package field is null and every flag is
        /// false. Getters return those defaults until each setter runs.
        /// </summary>
        public AircraftDataModel() { }

        public string Description {
            get {
                return this.description;
            }
            set {
                this.description = value ?? throw new ArgumentNullException(nameof(value));
            }
        }
        public AircraftClass Class {
            get {
                return this.pClass;
            }
            set {
                this.pClass = value;
            }
        }
        /// <summary>
        /// [Obsolete] makes the compiler warn at each use. These three setters only store their
        /// values.
        /// </summary>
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
            get {
                return this.aircraftTypeDesignator;
            }
            set {
                this.aircraftTypeDesignator = value ?? throw new ArgumentNullException(nameof(value));
            }
        }
        public bool IsProOnly {
            get {
                return this.isProOnly;
            }
            set {
                this.isProOnly = value;
            }
        }
    }
}
