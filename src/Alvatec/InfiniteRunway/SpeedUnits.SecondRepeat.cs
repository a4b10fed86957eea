/*
 * Speed units; Knots is 0, the value of an unset field.
 */
namespace Alvatec.InfiniteRunway {
    public enum SpeedUnits {
        Knots, MilesPerHour, KilometersPerHour
    }
}
