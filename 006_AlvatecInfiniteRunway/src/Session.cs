using System;
using System.IO;
using Alvatec.InfiniteRunway.ATC;
using RenleLix.Cloud.Multiplayer.Shared;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The live session the player flies in from a multiplayer menu: the ATC world connects to the
    /// live server (its address is a setting) as the player's
    /// aircraft at the chosen start, and the session is recorded for the replays.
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
                AircraftID = situation.CurrentPlane.ID,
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
    }
}
