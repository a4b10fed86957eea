namespace Alvatec.InfiniteRunway
{
    /// <summary>Current pushback state</summary>
    public enum PushbackState
    {
        /// <summary>Pushback is not currently in service</summary>
        Stopped,
        
        /// <summary>Pushback is actively being performed</summary>
        Active,

        /// <summary>Gentle-stopping state where the state transitions to Stopped as the speed approaches 0</summary>
        Stopping
    }
}
