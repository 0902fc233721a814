/*
 * Event handler signature for SSDP service notifications, taking a sender and ServiceArgs.
 */
namespace Mono.Ssdp {

	public delegate void ServiceHandler (object o, ServiceArgs args);
}
