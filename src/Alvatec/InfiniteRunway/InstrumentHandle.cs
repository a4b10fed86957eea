/*
 * Names only Invalid, at -1; default(InstrumentHandle) is 0, not Invalid.
 */
namespace Alvatec.InfiniteRunway
{
    public enum InstrumentHandle
    {
        Invalid = -1
    }
}
