/*
 * Message classes; Navigation is 0 and the default, and Other is 1.
 */
namespace Alvatec.InfiniteRunway {
    public enum MessageClass {
        Navigation, Other
    }
}
