/*
 * Jog placement; Top is 0 and the default, and Right is 2.
 */
namespace Alvatec.InfiniteRunway {
    public enum JogAlignment {
        Top, Left, Right
    }
}
