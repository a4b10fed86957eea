/*
 * Button sets; OKCancel, not OK, is 0 and the default.
 */
namespace Alvatec.InfiniteRunway {
    public enum MessageBoxButton {
        OKCancel, OK, YesNo
    }
}
