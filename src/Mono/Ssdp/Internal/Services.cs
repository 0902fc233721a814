/*
 * Timer callback delegate that gets state and may change its interval by reference.
 */
namespace Mono.Ssdp.Internal {

	internal delegate bool TimeoutHandler (object state, ref System.TimeSpan interval);
}
