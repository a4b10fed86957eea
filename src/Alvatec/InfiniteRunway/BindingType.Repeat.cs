/*
 * Binding targets: Animation is 0 and the default, and Lighting is 1.
 */
namespace Alvatec.InfiniteRunway {
    public enum BindingType {
        Animation, Lighting
    }
}
