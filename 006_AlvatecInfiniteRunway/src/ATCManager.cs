using System;
using RenleLix.Cloud.Multiplayer.Shared;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// The player's side of air traffic control: the live session's world (its connection and the
    /// entity that stands for the player), and the messages sent and received in it.
    /// </summary>
    public class ATCManager
    {
        public static ATCManager Instance { get; private set; }

        public event EventHandler<ATCMessageReceivedEventArgs> MessageReceived;

        public event EventHandler<ATCMessageReceivedEventArgs> MessageSent;

        public NetworkedATCWorld World { get; private set; }

        public ATCManager()
        {
            Instance = this;
            new ATCMessageManager().Initialize();
            World = new NetworkedATCWorld();
            World.MessageReceived += (sender, e) => MessageReceived?.Invoke(this, e);
            World.MessageSent += (sender, e) => MessageSent?.Invoke(this, e);
        }

        /// <summary>
        /// Gives the player's entity the call sign and tells the session.
        /// </summary>
        public void UpdateCallsign(string callsign)
        {
            if (World.Entity == null)
                return;
            World.Entity.Name = callsign;
            World.SendPacketAsync(new CallSignUpdate(World.Entity.ID, callsign, callsign));
        }

        /// <summary>
        /// Shows the player's user name to the session, or hides it (an empty name).
        /// </summary>
        public void SetUsernameVisibility(bool visible)
        {
            if (World.Entity == null)
                return;
            World.SendPacketAsync(new UsernameUpdate { Entities = new[] { World.Entity.ID }, Usernames = new[] { visible ? World.Entity.Username : string.Empty } });
        }

        public void Update(float dt)
        {
            World.UpdateCounters(dt);
        }
    }
}
