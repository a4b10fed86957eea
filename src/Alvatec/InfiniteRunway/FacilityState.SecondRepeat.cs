/*
 * Facility availability states; Unknown is 0, the value of an unset field.
 */
namespace Alvatec.InfiniteRunway {
    public enum FacilityState {
        Unknown,
        Available,
        NotQualified,
        Occupied
    }
}
