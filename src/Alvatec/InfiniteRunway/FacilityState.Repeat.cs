using System.Linq;

namespace Alvatec.InfiniteRunway
{
    /// <summary>Provides the status of an airport facility</summary>
    public enum FacilityState
    {
        /// <summary>Unknown status (database error probably)</summary>
        Unknown,
        /// <summary>Available</summary>
        Available,
        /// <summary>Not available because the user is not qualified to operate from the facility</summary>
        NotQualified,
        /// <summary>Occupied by another plane</summary>
        Occupied,
    }
}
