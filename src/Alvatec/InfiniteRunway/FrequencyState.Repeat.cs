namespace Alvatec.InfiniteRunway
{
    /// <summary>Defines the current ATCNet state for a specified frequency</summary>
    public enum FrequencyState
    {
        /// <summary>Frequency is offline</summary>
        Offline,
        /// <summary>Connecting to frequency</summary>
        Connecting,
        /// <summary>Connected to the frequency</summary>
        Online,
        /// <summary>As an observer</summary>
        Observer,
    }
}
