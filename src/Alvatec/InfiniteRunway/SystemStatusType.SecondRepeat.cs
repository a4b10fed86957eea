/*
 * Status sources; Weather is 0 and the default.
 */
namespace Alvatec.InfiniteRunway {
	public enum SystemStatusType {
        Weather, Token, LiveAPI, LiveServer, TileServer
    }
}
