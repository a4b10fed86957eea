namespace Alvatec.RenleLix.Native.Core
{
    /// <summary>
    /// A value of the flight model's variable store, as the cockpit and the subsystems read it.
    /// </summary>
    public class Variable
    {
        public float Value { get; set; }
    }
}
