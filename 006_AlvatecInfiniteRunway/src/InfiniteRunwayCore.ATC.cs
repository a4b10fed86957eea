namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// Air traffic control with the other players of the live session, and the replays of flights.
    /// </summary>
    public partial class InfiniteRunwayCore
    {
        public ATCManager ATCManager { get; private set; }

        public ReplayManager ReplayManager { get; private set; }

        partial void InitializeATC()
        {
            ATCManager = new ATCManager();
            ReplayManager = new ReplayManager();
        }

        partial void UpdateATC(float dt)
        {
            ATCManager.Update(dt);
            ReplayManager.Update(dt);
        }
    }
}
