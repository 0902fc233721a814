/*
 * Classifies SSDP datagrams; Unknown is the first and default value.
 */
namespace Mono.Ssdp.Internal {

	enum HttpDatagramType {
		Unknown,
		DiscoverResponse,
		MSearch,
		Notify
	}
}
