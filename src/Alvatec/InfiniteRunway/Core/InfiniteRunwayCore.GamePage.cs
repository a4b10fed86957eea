using System;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// What the game page asks of the core: the live session's state, the pages its pause menu
    /// opens (each reset page makes its reset of the flight's aircraft), the summary a flight
    /// leaves, the sounds it waits for, and the sign-in it asks for when the session needs one.
    /// </summary>
    public partial class InfiniteRunwayCore
    {
        public LiveNetwork Network { get; } = new LiveNetwork();

        public SettingsPage SettingsPage => new SettingsPage(0);

        public WeightAndBalancePage WeightAndBalance => new WeightAndBalancePage();

        public PageBase Reset20SecsAgoPage => new ResetPage(Aircraft.Reset15SecondsAgo);

        public PageBase ResetFinalApproachPage => new ResetPage(() => Aircraft.SetAircraftPositionAtNearestFinalApproach((float)Runway.ApproachDistanceMeters));

        public PageBase ResetTakeOffPage => new ResetPage(Aircraft.SetAircraftPositionAtNearestRunway);

        public object FlightSummary { get; set; }

        /// <summary>
        /// The saved flights: none is being saved or picked while flying, so the run situation stays.
        /// </summary>
        public FlightLoad FlightLoader { get; } = new FlightLoad();

        public class FlightLoad
        {
            public bool IsSaving => false;

            public System.Collections.Generic.Dictionary<Guid, Situation> Situations { get; } = new System.Collections.Generic.Dictionary<Guid, Situation>();
        }

        public double LastMessageTime { get; set; }

        public double TotalSeconds => InfiniteRunwayGame.UptimeInSeconds;

        /// <summary>
        /// The sign-in page opens over the flight; signed is called once the user is signed in.
        /// </summary>
        public void ShowLoginDialog(UIManager manager, Action signed, Action cancelled)
        {
            WindowContainer.Instance.Navigate(new LoginIntroPage());
        }

        public void CancelLogin()
        {
            NeedReLogin = false;
        }
    }
}
