namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// The simulation's per-frame trace, on the debug listeners under its own category (apart from
    /// the game log the remote log viewer reads).
    /// </summary>
    public static class SimLogger
    {
        public static void Log(string format, params object[] args)
        {
            System.Diagnostics.Debug.WriteLine(string.Format(format, args), "Sim");
        }
    }
}
