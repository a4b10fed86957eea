namespace Alvatec.Framework.Vars
{
    /// <summary>
    /// Conversions of simulated values into the cockpit variables' units.
    /// </summary>
    public static class VariableConversions
    {
        /// <summary>
        /// Full gyro speed (55) reads as 100 on the N1-style gauge.
        /// </summary>
        public static float ToGyroVariablesN1Value(this float rpm)
        {
            return rpm / 55f * 100f;
        }
    }
}
