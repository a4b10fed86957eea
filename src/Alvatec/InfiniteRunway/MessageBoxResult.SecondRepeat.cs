/*
 * Dialog results; OK is 0, Cancel 1, Yes 2 and No 3.
 */
namespace Alvatec.InfiniteRunway {
    public enum MessageBoxResult {
        OK, Cancel, Yes, No
    }
}
