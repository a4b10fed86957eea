namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Describes the normal, minimum and emergency fuel states for a jet aircraft.
    /// </summary>
    public enum FuelState
    {
        /// <summary>
        /// Fuel state is unknown.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Fuel quantity is normal.
        /// </summary>
        Normal = 1,

        /// <summary>
        /// Fuel quantity is minimal.
        /// </summary>
        Minimum = 2,

        /// <summary>
        /// Fuel is at the emergency state (so than an aircraft should say "Mayday, Mayday, Mayday! Bingo Fuel! <callsign>.")
        /// This state means someone has run out of gas, and is not supposed to be an enjoyable part of the game!
        /// </summary>
        Emergency = 3
    }
}
