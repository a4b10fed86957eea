using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Alvatec.InfiniteRunway.ATC;

namespace Alvatec.InfiniteRunway {
    /// <summary>
    /// Loads other players' aircraft one at a time: currentlyLoadingAirplane is the single one in
    /// progress.
    /// </summary>
    public class AirplaneLoaderQueue {
        private List<NetworkedAircraft> loadingAirplanes;
        /// <summary>
        /// Kept apart from loadingAirplanes so that aircraft still downloading are not picked for
        /// loading.
        /// </summary>
        private List<NetworkedAircraft> downloadingAirplanes;
        private NetworkedAircraft currentlyLoadingAirplane;

        /// <summary>
        /// Measures elapsed time for the load in progress, separately from the dt passed to Update.
        /// </summary>
        private Stopwatch timer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AirplaneLoaderQueue() {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void QueueAirplaneLoad(NetworkedAircraft airplane) {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddAirplaneToQueue(NetworkedAircraft airplane) {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Update(float dt) {
        }

        /// <summary>
        /// Internal so that only this assembly can drop pending loads.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Clear() {
        }
    }
}
