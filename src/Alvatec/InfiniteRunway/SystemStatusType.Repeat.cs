/*
 * Implicit values run Weather 0 through TileServer 4 in declaration order.
 */
namespace Alvatec.InfiniteRunway
{
    public enum SystemStatusType
    {
        Weather,
        Token,
        LiveAPI,
        LiveServer,
        TileServer,
    }
}
