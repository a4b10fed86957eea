using Alvatec.PRIRETRO;

namespace Alvatec.InfiniteRunway {
    /// <summary>
    /// Represents a type of building part.
    /// </summary>
    public enum BuildingPartType {
        /// <summary>
        /// Wall type
        /// </summary>
        Wall,
        /// <summary>
        /// Roof type
        /// </summary>
        Roof,
    }
}
