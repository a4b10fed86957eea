using System;
using System.Collections.Generic;
using System.IO;
using Alvatec.InfiniteRunway.ATC;
using RenleLix.Cloud.Multiplayer.Shared;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The live session the player flies in from a multiplayer menu: the ATC world connects to the
    /// chosen session's server (the live server's port is a setting) as the player's
    /// aircraft at the chosen start, or in ATC mode as the controller of the start's tower, whose job
    /// the world's job board holds; the session is recorded for the replays once it connects. A
    /// recording opened on the replay menu plays as a session.
    /// </summary>
    public static class Session
    {
        public static void Start()
        {
            var world = ATCManager.Instance.World;
            var situation = ApplicationSettings.Instance.Situation;
            var user = InfiniteRunwayGame.Instance != null ? InfiniteRunwayGame.Instance.AuthManager.Status.User : null;
            var location = situation.StartLocation != null ? situation.StartLocation.Location : new Coordinate();
            world.Entity = CloudService.ControllerMode ? Controller(situation) : new AirplaneEntity
            {
                Type = ATCEntityType.Aircraft,
                AircraftID = situation.CurrentPlane.ID
            };
            world.Entity.ID = user != null ? user.Id : Guid.NewGuid();
            world.Entity.Name = world.Entity.Name ?? (user != null ? user.Callsign : null);
            world.Entity.Username = user != null ? user.Username : null;
            world.Entity.Location = location;
            world.ATCJobBoard.Jobs.Clear();
            if (CloudService.ControllerMode)
                world.ATCJobBoard.Jobs.Add(new ATCEntityJob { Entity = world.Entity, Zone = AtcZone.Tower });
            CloudService.LiveMode = true;
            // The flight has no recording until its session connects (Record): its end rewrites no earlier one's manifest.
            LiveReplaySystem.Manifest = null;

            var server = new Uri(ApiCall.LiveServer);
            world.Connect(RenleLixCloudService.CurrentSession?.Server ?? server.Host, server.Port, ConnectionProtocol.UDP, 60, true);
        }

        /// <summary>
        /// The live session's world has connected (the live server's welcome, also after a retry): the
        /// session is recorded from then on, so a session that never connects leaves no recording.
        /// </summary>
        public static void Record(NetworkedATCWorld world)
        {
            if (!CloudService.LiveMode)
                return;
            var sessionID = Guid.NewGuid();
            Directory.CreateDirectory(LiveReplaySystem.ReplayStorageDirectory);
            LiveReplaySystem.StartRecording(world.Entity.ID, sessionID, world.Entity.Username, world.Entity.Location.Latitude, world.Entity.Location.Longitude,
                CloudService.ControllerMode ? LiveReplaySystem.RecordingType.ATC : LiveReplaySystem.RecordingType.Multiplayer, ApplicationSettings.Instance.Situation.CurrentPlane.ID, Guid.Empty,
                File.Create(Path.Combine(LiveReplaySystem.ReplayStorageDirectory, sessionID + ".trk")));
        }

        /// <summary>
        /// The controller: the tower of the start's airport, a user in the ATC role.
        /// </summary>
        static TowerEntity Controller(Situation situation)
        {
            var airport = situation.StartLocation?.AirportDefinition;
            return new TowerEntity
            {
                Name = airport != null ? airport.ICAO + " TOWER" : null,
                AirportDefinition = airport != null ? ATCUtils.ToATCAirportDefinition(airport) : null,
                Roles = new List<UserRoles> { UserRoles.IFATC }
            };
        }

        /// <summary>
        /// A recorded session plays again: the world connects to the recording (its replay client)
        /// as an entity of its own, so the recorded aircraft fly in it as the session's aircraft.
        /// </summary>
        public static void Replay(string file)
        {
            var world = ATCManager.Instance.World;
            world.Entity = new AirplaneEntity { ID = Guid.NewGuid(), Type = ATCEntityType.Aircraft };
            CloudService.ReplayMode = true;
            world.Connect("", 0, ConnectionProtocol.UDP, 60, false, 1408, file);
        }
    }
}
