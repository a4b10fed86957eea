using Alvatec.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// The simulation's trace: each line goes to the framework's debug log.
    /// </summary>
    public static class SimLogger
    {
        public static void Log(string format, params object[] args)
        {
            Alvatec.Framework.Log.Debug(Alvatec.Framework.Log.eLogLevel.Normal, format, args);
        }
    }
}
