/*
 * Event data for a replay time reset, holding the new time and the aircraft-state and entity-info
 * update lists.
 */
using System;
using RenleLix.Cloud.Multiplayer.Shared;
using Alvatec.InfiniteRunway.ATC;

namespace Alvatec.InfiniteRunway
{
    public class ReplayTimeResetEventArgs : EventArgs
    {
        public AircraftStateUpdateList AircraftStateUpdateList { get; internal set; }
        public EntityInfoUpdateList EntityInfoUpdateList { get; internal set; }
        public DateTime NewTime { get; internal set; }

        /// <summary>
        /// Properties stay default until code in this assembly sets them.
        /// </summary>
        public ReplayTimeResetEventArgs()
        {
        }
    }
}
