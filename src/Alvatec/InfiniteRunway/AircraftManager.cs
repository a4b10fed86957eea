/*
 * Gives shared access to aircraft data. Static lookups search the catalogue list by ID. The single
 * instance holds the plane list and weight-and-balance settings, and loads those settings lazily
 * on first read. Both instance setters reject null with ArgumentNullException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvatec;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Newtonsoft.Json;


namespace Alvatec.InfiniteRunway {
    public partial class AircraftManager {
        private static AircraftManager instance;
        private List<AircraftDataModel> airplanes;
        private WeightAndBalanceSettings weightAndBalance;

        /// <summary>
        /// Created once when the type initializes; the private setter stops other code from
        /// replacing the shared instance.
        /// </summary>
        public static AircraftManager Instance { get; private set; } = new AircraftManager();

        /// <summary>
        /// The aircraft of the package catalogue, one data model each (PackageManager fills it).
        /// </summary>
        public static List<AircraftDataModel> AircraftDataModels { get; set; }

        /// <summary>
        /// Returns null when the catalogue has not been assigned or when no model has the ID. If
        /// IDs repeat, the first match in list order wins.
        /// </summary>
        public static AircraftDataModel GetAircraftDataModelByID(Guid id) {
            return AircraftDataModels?.FirstOrDefault(x => x.ID == id);
        }

        public static AircraftDataModel GetAircraftByID(Guid id) {
            return GetAircraftDataModelByID(id);
        }

        public List<AircraftDataModel> Airplanes {
            set {
                this.airplanes = value ?? throw new ArgumentNullException(nameof(value));
            }
        }

        /// <summary>
        /// The loads set for each aircraft, as saved last until they are changed.
        /// </summary>
        public WeightAndBalanceSettings WeightAndBalance {
            // The first read loads the saved settings and caches them, so later reads return the
            // same object until the setter replaces it. If LoadData returns null, the next read
            // tries loading again.
            get => weightAndBalance ??= WeightAndBalanceSettings.LoadData();
            set {
                this.weightAndBalance = value ?? throw new ArgumentNullException(nameof(value));
            }
        }

        public void Load() {
            try {
            } catch (Exception ex) {
                Log.DebugRed("Error reading aircraft list: {0}", ex);
            }
        }

        private void ShowValue(string str, float oldVal, float newVal) {
        }
    }
}
