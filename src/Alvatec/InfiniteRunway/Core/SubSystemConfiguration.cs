namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// A powered subsystem's settings: the voltage it is built for, its spin-up rate and its kind.
    /// </summary>
    public class SubSystemConfiguration
    {
        public float Voltage { get; set; }

        public float StartRate { get; set; }

        public string Type { get; set; }
    }
}
