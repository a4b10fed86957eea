/*
 * Outcome codes for a tile source. Ok is zero, so an unset code reads as success.
 */
using ProtoBuf;

namespace Alvatec.Framework
{
    public enum TileSourceResponseCode
    {
        Ok,
        Exception,
        DiskException
    }
}
