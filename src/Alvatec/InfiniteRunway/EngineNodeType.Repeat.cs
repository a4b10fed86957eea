namespace Alvatec.InfiniteRunway
{
    /// <summary>Provides the type of a specified engine node</summary>
    public enum EngineNodeType
    {
        /// <summary>Unknown for this type</summary>
        Uknonwn,
        /// <summary>Indicates a low-speed spinning part (EG rotating propeller)</summary>
        LowSpeedSpinningPart,
        /// <summary>Indicates a high-speed spinning part (EG max N1)</summary>
        HighSpeedSpinningPart,
        /// <summary>Indicates a node that rotates on all axes as the plane pivots</summary>
        RotatingPart,
        /// <summary>Indicates a cone-shaped fan that rotates at low speeds (at a speed lower than HighSpeedConePart)</summary>
        LowSpeedConePart,
        /// <summary>Indicates a cone-shaped fan that rotates at high speeds (at a speed higher than LowSpeedConePart)</summary>
        HighSpeedConePart,
    }
 }
