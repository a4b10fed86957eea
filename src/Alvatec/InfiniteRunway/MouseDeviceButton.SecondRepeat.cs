/*
 * Mouse buttons; Left is 0, Middle 1 and Right 2.
 */
namespace Alvatec.InfiniteRunway {
    public enum MouseDeviceButton {
        Left, Middle, Right
    }
}
