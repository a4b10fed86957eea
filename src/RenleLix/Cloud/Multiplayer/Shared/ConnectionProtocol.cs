/*
 * Transport protocols: TCP = 0 and UDP = 1, so TCP is the default.
 */
namespace RenleLix.Cloud.Multiplayer.Shared
{
    public enum ConnectionProtocol
    {
        TCP,
        UDP,
    }
}
