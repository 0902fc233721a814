/*
 * Two UPnP change kinds, Added and Removed, with Added as the default.
 */
namespace Mono.Upnp {

	public enum UpnpOperation {
		Added,
		Removed
	}
}
