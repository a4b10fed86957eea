using System;
using System.Collections.Generic;
using Alvatec;
using Alvatec.Framework;
using Alvatec.GameMath;
using Alvatec.Graphics;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Newtonsoft.Json;


namespace Alvatec.InfiniteRunway {
    /// <summary>
    /// Instance has its own backing and is only settable inside this class; the instance field is
    /// separate.
    /// </summary>
    public class AircraftManager {
        private static AircraftManager instance;
        private List<AircraftDataModel> airplanes;
        private WeightAndBalanceSettings weightAndBalance;

        public static AircraftManager Instance { get; private set; }

        public List<AircraftDataModel> Airplanes {
            set {
                this.airplanes = value ?? throw new ArgumentNullException(nameof(value));
            }
        }

        public WeightAndBalanceSettings WeightAndBalance {
            set {
                this.weightAndBalance = value ?? throw new ArgumentNullException(nameof(value));
            }
        }

        /// <summary>
        /// The try block is empty, so Load does nothing and the catch never logs.
        /// </summary>
        public void Load() {
            try {
            } catch (Exception ex) {
                Logger.Error("Error reading aircraft list", ex);
            }
        }

        private void ShowValue(string str, float oldVal, float newVal) {
        }
    }
}
