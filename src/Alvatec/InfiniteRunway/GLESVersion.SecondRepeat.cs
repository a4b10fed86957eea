/*
 * Graphics versions; Unknown is 0, v20 is 1 and v30 is 2.
 */
namespace Alvatec.InfiniteRunway {
    public enum GLESVersion {
        Unknown, v20, v30
    }
}
