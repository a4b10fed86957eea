namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// Mends of state the start-up leaves behind.
    /// </summary>
    public static class AgsHacks
    {
        /// <summary>
        /// An engine brought to running at once keeps no starter engaged.
        /// </summary>
        public static void FixElectricalStarterState(IAircraftEngine engine)
        {
            if (engine.StarterSwitch != null)
                engine.StarterSwitch.IsSwitchOn = false;
        }
    }
}
