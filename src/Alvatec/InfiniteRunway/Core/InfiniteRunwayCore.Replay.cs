/*
 * Creates the replay manager during initialization and advances it by the frame's time step on
 * every update.
 */
namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// The replays of flights.
    /// </summary>
    public partial class InfiniteRunwayCore
    {
        public ReplayManager ReplayManager { get; private set; }

        partial void InitializeReplay()
        {
            ReplayManager = new ReplayManager();
        }

        partial void UpdateReplay(float dt)
        {
            ReplayManager.Update(dt);
        }
    }
}
