/*
 * Factory delegate that builds a Deserializer from a given XmlDeserializer instance.
 */
using Mono.Upnp.Xml;

namespace Mono.Upnp {

	public delegate Deserializer DeserializerProducer (XmlDeserializer xmlDeserializer);
}
