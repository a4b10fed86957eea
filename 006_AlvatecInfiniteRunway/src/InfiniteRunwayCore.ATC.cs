using Alvatec.InfiniteRunway.ATC;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// Air traffic control with the other players of the live session.
    /// </summary>
    public partial class InfiniteRunwayCore
    {
        public ATCManager ATCManager { get; private set; }

        partial void InitializeATC()
        {
            ATCManager = new ATCManager();
        }

        partial void UpdateATC(float dt)
        {
            ATCManager.Update(dt);
        }
    }
}
