/*
 * Manifest states; Unavailable is 0, the value of an unset field.
 */
namespace Alvatec.InfiniteRunway {
    public enum PackageManifestStatus {
        Unavailable, UpdatePending, Available
    }
}
