/*
 * Profile tiers; Low is 0, Medium 1 and High 2.
 */
namespace Alvatec.InfiniteRunway {
    public enum ProfileType {
        Low, Medium, High
    }
}
