namespace Alvatec.RenleLix.Native.Core.Input
{
    /// <summary>
    /// The flight model's control inputs.
    /// </summary>
    public static class ControlInput
    {
        /// <summary>
        /// The stabilizer rests lowered.
        /// </summary>
        public static void StabilizerLower()
        {
            UserAircraft.Instance.SetVariableValue("Stabilizer", 0f);
        }
    }
}
