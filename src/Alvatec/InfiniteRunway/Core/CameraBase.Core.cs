/*
 * Mirrors the aircraft model's visibility into the simulation's HideModelVisible flag and toggles
 * a camera that is not the current one.
 */
namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// What showing or hiding the aircraft model tells the running simulation.
    /// </summary>
    public abstract partial class CameraBase
    {
        partial void ShowAircraftModelChanged(bool value)
        {
            if (value == true)
            {
                InfiniteRunwayCore.Instance.Simulation.RemoveFlags(GameFlags.HideModelVisible);
                // The current camera is never activated or deactivated here.
                if (InfiniteRunwayCore.Instance.CurrentCamera != this)
                {
                    Deactivate();
                }
            }
            else
            {
                InfiniteRunwayCore.Instance.Simulation.AddFlags(GameFlags.HideModelVisible);
                if (InfiniteRunwayCore.Instance.CurrentCamera != this)
                {
                    Activate();
                }
            }
        }
    }
}
