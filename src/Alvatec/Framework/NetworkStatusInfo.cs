/*
 * Connectivity states. Offline is zero, so an unset status means offline.
 */
namespace Alvatec.Framework {
	public enum NetworkStatusInfo {
		Offline,
		Wifi,
		Cellular
	}
}
