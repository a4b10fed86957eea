/*
 * Pushback states; Stopped is 0, and Stopping (2) follows Active.
 */
namespace Alvatec.InfiniteRunway {
    public enum PushbackState {
        Stopped, Active, Stopping
    }
}
