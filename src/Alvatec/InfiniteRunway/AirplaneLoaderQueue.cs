/*
 * Queues aircraft so that at most one NetworkedAircraft is loaded per Update call, in first-in,
 * first-out order. QueueAirplaneLoad adds an aircraft unless it is already queued or being loaded.
 * Update takes the head of loadingAirplanes and runs its LoadAirplane. Clear drops every pending
 * entry. The list and currentlyLoadingAirplane are the state these calls share.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Alvatec.InfiniteRunway.ATC;

namespace Alvatec.InfiniteRunway {
    public class AirplaneLoaderQueue {
        private List<NetworkedAircraft> loadingAirplanes;
        private List<NetworkedAircraft> downloadingAirplanes;
        private NetworkedAircraft currentlyLoadingAirplane;

        private Stopwatch timer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AirplaneLoaderQueue() {
            loadingAirplanes = new List<NetworkedAircraft>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void QueueAirplaneLoad(NetworkedAircraft airplane) {
            // The currentlyLoadingAirplane check matters when LoadAirplane itself asks to queue
            // the same aircraft: that request is ignored rather than queuing the aircraft a second
            // time.
            if (airplane != currentlyLoadingAirplane && !loadingAirplanes.Contains(airplane))
                AddAirplaneToQueue(airplane);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddAirplaneToQueue(NetworkedAircraft airplane) {
            loadingAirplanes.Add(airplane);
        }

        /// <summary>
        /// Loads the next aircraft queued, one a frame.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Update(float dt) {
            if (loadingAirplanes.Count == 0)
                return;
            // Example: with A then B queued, one call loads A and the next call loads B; a call
            // with an empty list returns at once.
            currentlyLoadingAirplane = loadingAirplanes[0];
            // The head is removed before LoadAirplane runs, so a load that queues other aircraft
            // appends them behind the rest rather than disturbing index 0.
            loadingAirplanes.RemoveAt(0);
            currentlyLoadingAirplane.LoadAirplane();
            // If LoadAirplane throws, this line is skipped and the field keeps that aircraft until
            // Clear runs, so QueueAirplaneLoad ignores it meanwhile.
            currentlyLoadingAirplane = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Clear() {
            loadingAirplanes.Clear();
            currentlyLoadingAirplane = null;
        }
    }
}
