/*
 * Button transitions; Pressed is 0 and so is the default state.
 */
namespace Alvatec.InfiniteRunway {
    public enum MouseDeviceButtonState {
        Pressed, Unchanged, Released
    }
}
