/*
 * Jog item layout; Horizontal is 0 and Vertical is 1.
 */
namespace Alvatec.InfiniteRunway {
    public enum JogItemsAlignment {
        Horizontal, Vertical
    }
}
