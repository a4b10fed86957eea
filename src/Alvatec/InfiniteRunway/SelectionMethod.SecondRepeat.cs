/*
 * Selection methods; Direct is 0 and the default, and Jog is 1.
 */
namespace Alvatec.InfiniteRunway {
    public enum SelectionMethod {
        Direct, Jog
    }
}
