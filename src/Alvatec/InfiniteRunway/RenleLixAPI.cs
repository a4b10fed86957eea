using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.Core;
using RenleLix.Cloud.Multiplayer.Shared;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The flight as the game page follows it: a network login is a live session (Session.Start),
    /// signed in once the ATC world is online; the flight's aircraft is the core's; ending the
    /// flight leaves the live session.
    /// </summary>
    public class RenleLixAPI
    {
        public static RenleLixAPI Instance { get; } = new RenleLixAPI();

        /// <summary>
        /// The text the wait dialog shows while the flight loads.
        /// </summary>
        public RichText RichText { get; set; }

        public bool IsNetworkLogin => CloudService.LiveMode;

        public bool LoginStatus => ATCManager.Instance.World.ConnectionState == ConnectionState.Online;

        public bool NeedReLogin { get; set; }

        public UserAircraft Aircraft => InfiniteRunwayCore.Instance.Aircraft;

        public void ResetValues()
        {
            NeedReLogin = false;
            InfiniteRunwayCore.Instance.NeedReLogin = false;
        }

        /// <summary>
        /// A live session ends: the world leaves the server and the session's recording stops
        /// where the aircraft is. A replayed session ends by leaving the recording.
        /// </summary>
        public void EndFlight()
        {
            if (CloudService.ReplayMode)
            {
                CloudService.ReplayMode = false;
                ATCManager.Instance.World.Disconnect(ConnectionClosedReason.UserDisconnected);
            }
            if (!CloudService.LiveMode)
                return;
            CloudService.LiveMode = false;
            ATCManager.Instance.World.Disconnect(ConnectionClosedReason.UserDisconnected);
            LiveReplaySystem.StopRecording(Aircraft.State.Location.Latitude, Aircraft.State.Location.Longitude);
        }
    }

    /// <summary>
    /// The live session's state as the game page shows it: the system messages as they come and
    /// go (SystemMessaging's), a failure to report, the seconds until a session that could not
    /// connect tries again, and the server once connected.
    /// </summary>
    public class LiveNetwork
    {
        public class Messaging
        {
            public event EventHandler<MessageEventArgs> NewMessage = delegate { };
            public event EventHandler<DeleteMessageEventArgs> MessageDeleted = delegate { };

            public List<MessageEventArgs> Messages { get; } = new List<MessageEventArgs>();

            public Messaging()
            {
                InfiniteRunway.SystemMessaging.NewMessage += (sender, e) =>
                {
                    lock (Messages)
                        Messages.Add(e);
                    NewMessage(sender, e);
                };
                InfiniteRunway.SystemMessaging.MessageDeleted += (sender, e) =>
                {
                    lock (Messages)
                        Messages.RemoveAll(message => message.MessageID == e.MessageID);
                    MessageDeleted(sender, e);
                };
            }
        }

        public class Session
        {
            public string Server => ATCManager.Instance.World.ConnectionState == ConnectionState.Online ? ATCManager.Instance.World.Hostname : null;
        }

        public Messaging SystemMessaging { get; } = new Messaging();

        public Session NetworkSession { get; } = new Session();

        public RichText RichText { get; set; }

        public bool IsException { get; set; }

        public string ExceptionMessage { get; set; }

        /// <summary>
        /// The seconds a session that could not connect waits before it connects again.
        /// </summary>
        public const float ConnectionAttemptInterval = 10;

        DateTime nextConnectionAttempt;

        public float SecondsUntilNextConnectionAttempt => ATCManager.Instance.World.ConnectionState == ConnectionState.Offline ? Math.Max(0, (float)(nextConnectionAttempt - DateTime.UtcNow).TotalSeconds) : 0;

        /// <summary>
        /// The live session's world could not connect: the failure is reported, and the world
        /// connects again to its server once the interval has passed, unless the session has
        /// ended or connected again by then.
        /// </summary>
        public void ConnectionFailed(NetworkedATCWorld world)
        {
            if (!CloudService.LiveMode)
                return;
            ExceptionMessage = ErrorManager.GetErrorMessage(ErrorCode.NetworkError);
            IsException = true;
            var attempt = nextConnectionAttempt = DateTime.UtcNow.AddSeconds(ConnectionAttemptInterval);
            Task.Delay(TimeSpan.FromSeconds(ConnectionAttemptInterval)).ContinueWith(task =>
            {
                if (CloudService.LiveMode && attempt == nextConnectionAttempt && world.ConnectionState == ConnectionState.Offline)
                    world.Connect(true);
            });
        }

        /// <summary>
        /// Guests fly unpaid ATC sessions; this build's store answers unpaid and offers none.
        /// </summary>
        public bool IsGuestAtc => false;
    }
}
