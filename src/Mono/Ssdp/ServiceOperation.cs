/*
 * Kinds of change reported for an SSDP service, numbered from zero upward.
 */
namespace Mono.Ssdp {

	public enum ServiceOperation {
		Added = 0,
		Updated = 1,
		Removed = 2
	}
}
