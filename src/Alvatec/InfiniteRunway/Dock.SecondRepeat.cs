/*
 * Dock sides valued 0 to 4; Left is the default and Center is last.
 */
namespace Alvatec.InfiniteRunway {
    public enum Dock {
        Left, Right, Top, Bottom, Center
    }
}
