using System;
using System.IO;
using Alvatec.InfiniteRunway.ATC;
using RenleLix.Cloud.Multiplayer.Shared;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The live session the player flies in from a multiplayer menu: the ATC world connects to the
    /// live server (its address is a setting) as the player's
    /// aircraft at the chosen start, and the session is recorded for the replays; a recording
    /// opened on the replay menu plays as a session.
    /// </summary>
    public static class Session
    {
        public static void Start()
        {
            var world = ATCManager.Instance.World;
            var situation = ApplicationSettings.Instance.Situation;
            var user = InfiniteRunwayGame.Instance != null ? InfiniteRunwayGame.Instance.AuthManager.Status.User : null;
            var location = situation.StartLocation != null ? situation.StartLocation.Location : new Coordinate();
            world.Entity = new AirplaneEntity
            {
                ID = user != null ? user.Id : Guid.NewGuid(),
                Name = user != null ? user.Callsign : null,
                Username = user != null ? user.Username : null,
                Type = ATCEntityType.Aircraft,
                AircraftID = situation.AircraftID,
                Location = location
            };
            CloudService.LiveMode = true;

            var sessionID = Guid.NewGuid();
            Directory.CreateDirectory(LiveReplaySystem.ReplayStorageDirectory);
            LiveReplaySystem.StartRecording(world.Entity.ID, sessionID, world.Entity.Username, location.Latitude, location.Longitude,
                LiveReplaySystem.RecordingType.Multiplayer, situation.AircraftID, Guid.Empty,
                File.Create(Path.Combine(LiveReplaySystem.ReplayStorageDirectory, sessionID + ".trk")));
            var server = new Uri(ApiCall.LiveServer);
            world.Connect(server.Host, server.Port, ConnectionProtocol.UDP, 60, true);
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
