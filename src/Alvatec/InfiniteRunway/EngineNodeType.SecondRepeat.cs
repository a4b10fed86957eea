/*
 * Engine part kinds; Uknonwn is 0 and so is the default value.
 */
namespace Alvatec.InfiniteRunway {
    public enum EngineNodeType {
        Uknonwn, LowSpeedSpinningPart, HighSpeedSpinningPart, RotatingPart, LowSpeedConePart, HighSpeedConePart
    }
}
